/*
 * Callback that receives a texture, typed as object, to dispose of it.
 */
namespace FTLib
{
    public delegate void DisposeTextureDelegate(object texture);
}
