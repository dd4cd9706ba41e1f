// Stand-in for PlayMaker's action attributes (HutongGames PlayMaker, outside code): what the editor shows of an action.
using System;

namespace HutongGames.PlayMaker
{
	/// <summary>
	/// This stub keeps only None and Variable, unlike PlayMaker's UIHint, which has many more hints
	/// such as TextArea and Tag.
	/// </summary>
	public enum UIHint
	{
		None,
		Variable
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class ActionCategoryAttribute : Attribute
	{
		public readonly string Category;

		public ActionCategoryAttribute(string category)
		{
			Category = category;
		}
	}

	public class TooltipAttribute : Attribute
	{
		public readonly string Text;

		public TooltipAttribute(string text)
		{
			Text = text;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class RequiredFieldAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class CheckForComponentAttribute : Attribute
	{
		public readonly Type Type;

		public CheckForComponentAttribute(Type type)
		{
			Type = type;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class UIHintAttribute : Attribute
	{
		public readonly UIHint Hint;

		public UIHintAttribute(UIHint hint)
		{
			Hint = hint;
		}
	}
}
