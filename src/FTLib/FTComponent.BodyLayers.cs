/*
 * Clones the first graphics layer of a component, shifts it right by a running x offset and
 * appends it to a layer list. It also sorts components by the name of their first layer.
 * AddBodyLayer moves x by each clone's real width so bodies sit side by side.
 */
using System;
using System.Collections.Generic;

namespace FTLib
{
	public partial class FTComponent : FTObject, System.Collections.IEnumerable
	{
		private FTComponent.ComponentGraphics.GraphicsLayer AddComponentLayer(System.Collections.Generic.List<FTComponent.ComponentGraphics.GraphicsLayer> layers, FTComponent lc, double x)
		{
			FTComponent.ComponentGraphics.GraphicsLayer layer = lc.GraphProps.Layers[0].Clone(true, true);
			// Unlike AddBodyLayer, the caller's x is left as it was.
			layer.reference_x += x;
			layers.Add(layer);
			return layer;
		}


		private static void AddBodyLayer(FTComponent body, System.Collections.Generic.List<FTComponent.ComponentGraphics.GraphicsLayer> layers, ref double x, ref int layerCount)
		{
			FTComponent.ComponentGraphics.GraphicsLayer item = body.GraphProps.Layers[0].Clone(true, true);
			item.reference_x += x;
			RectangleD realExtent = item.GetRealExtent();
			layers.Add(item);
			layerCount++;
			// Example: a width of 40 at x 100 leaves x at 140 for the next body.
			x += realExtent.Width;
		}


		public static bool IsEvenAmanLayer(FTComponent act)
		{
			try
			{
				if (act != null)
				{
					string text = act.GraphProps.Layers[0].name;
					// The prefix test ignores case but the suffix test does not; "aman12" matches
					// through its final "2".
					if (text.ToUpper().StartsWith("AMAN") && (text.EndsWith("2") || text.EndsWith("4") || text.EndsWith("6") || text.EndsWith("8") || text.EndsWith("10")))
					{
						return true;
					}
				}
			}
			catch
			{
			}
			// Reached on no match or on any exception, such as an empty layer list, so the result
			// is false.
			return false;
		}


		private static int GetAmechDirection(FTComponent act)
		{
			try
			{
				if (act != null)
				{
					string text = act.GraphProps.Layers[0].name;
					// Suffix "a" gives 1, "b" gives -1, and anything else gives 0.
					if (text.ToUpper().StartsWith("AMECH") && text.EndsWith("a"))
					{
						return 1;
					}
					if (text.ToUpper().StartsWith("AMECH") && text.EndsWith("b"))
					{
						return -1;
					}
				}
			}
			catch
			{
			}
			return 0;
		}
	}
}
