/*
 * JumpLink stores a jump trigger, a target object string and a jump action, and its ToString turns
 * the action into menu-style text.
 */
using System;

namespace FTLib
{
	/// <summary>
	/// FTComponent extension
	/// Handle jump or goto links.
	/// </summary>
	public partial class FTComponent
	{
		#region Class
		public class JumpLink
		{
			public JumpTrigger jump_trigger;
			public string obj;
			public JumpAction jump_action;

			public JumpLink(JumpTrigger t, string o, JumpAction a)
			{
				jump_trigger = t;
				jump_action = a;
				obj = o;
			}

			public enum JumpTrigger
			{
				None = 0,
				_e194_,
				_e195_,
				_e196_,
				_e197_,
				_e198_
			}

			public enum JumpAction
			{
				None = 0,
				GotoObject,
				GotoPage,
				ObjectProperties,
				PageProperties,
				DisplayToolTip
			}

			public override string ToString()
			{
				// Only the action decides the text; the trigger and obj are ignored.
				switch (jump_action)
				{
					case JumpAction.GotoObject:
						return @"Goto Object";
					case JumpAction.GotoPage:
						return @"Goto Page";
					case JumpAction.ObjectProperties:
						return @"Object Properties...";
					case JumpAction.PageProperties:
						return @"Page Properties...";
					case JumpAction.DisplayToolTip:
						return @"Display Tool Tip";
				}
				// Returned for JumpAction.None or any value without a case above.
				return @"";
			}
		}
		#endregion
	}
}
