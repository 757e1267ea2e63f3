namespace FTLib
{
    // Members of DXF that DXF.cs uses and the first commit does not hold.
    public partial class DXF
    {
        /// <summary>
        /// Inserts whose X and Y scale have the same magnitude also get that magnitude as Z scale
        /// (group 43), as ExportToDXF's comment describes, so mirrored symbols keep round circles.
        /// </summary>
        private const bool DO_NOT_MIRROR_CIRCLES = true;

        /// <summary>
        /// From the BLOCKS section on, the colour-7 pairs are taken out of the written entities, as
        /// ExportToDXF's comment describes, so those entities take the colour of their layer again.
        /// </summary>
        private const bool _RESTORE_DXF_SELECTED_COLOR = true;
    }
}
