/*
 * A property fragment that chooses which object of a multi-object row to query by Level.
 * Non-negative levels count from the start and negative ones step back from the last object.
 * Out-of-range levels clamp to the ends, and a one-object row always uses that object.
 */
namespace ValdeVan.FluidTools.FlexList.Base
{
	internal class FlexListCellFragmentLevelProperty : FlexListCellFragmentSimpleProperty
	{
		#region Accessors

		public int Level { get; private set;}

		#endregion

		#region Constructors

		public FlexListCellFragmentLevelProperty(string propertyName, int level) : base(propertyName)
		{
			Level = level;
		}

		#endregion

		#region Overridden methods

		protected override IFlexListObject DetermineTheObjectToAsk(IFlexListObject[] currentRowObjectList)
		{
			if ((currentRowObjectList == null) || (currentRowObjectList.Length == 0))
			{
				return null;
			}
			else if (currentRowObjectList.Length == 1)
			{
				// When we only have one item in list, choice is clear.
				return currentRowObjectList[0];
			}
			else
			{
				// Figure out which object needs to be used.
				IFlexListObject target = null;
				// With three objects, Level 1 picks [1] and Level 5 clamps to [2]. Level -1 gives
				// 3 - 1 - 1 = [1], Level -2 gives [0], and Level -4 falls below -2 and clamps to
				// [0].
				if (Level >= 0)
				{
					if(currentRowObjectList.Length > Level)
					{
						target = currentRowObjectList[Level];
					}
					else
					{
						target = currentRowObjectList[currentRowObjectList.Length - 1];
					}
				}
				else if(Level < 0)
				{
					if(Level >= (1-currentRowObjectList.Length))
					{
						target = currentRowObjectList[currentRowObjectList.Length - 1 + Level];
					}
					else
					{
						target = currentRowObjectList[0];
					}
				}
				
				return target;
			}
		}


		#endregion
	}
}
