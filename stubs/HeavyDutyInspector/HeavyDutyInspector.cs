// Stand-in for the Heavy-Duty Inspector asset: Inspector-only attributes. They change nothing at
// run time; they just keep what they were given.
using UnityEngine;

namespace HeavyDutyInspector
{
    public enum CommentType
    {
        None
    }

    // Shows a List field as a reorderable list in the Inspector.
    [System.AttributeUsage(System.AttributeTargets.Field)]
    public class ReorderableListAttribute : PropertyAttribute
    {
        // The scripts pass two editor flags positionally, e.g. (false, false); what each one
        // toggles in the asset's drawer cannot be told from the callers, so they are just kept.
        public readonly bool FirstFlag;
        public readonly bool SecondFlag;

        public ReorderableListAttribute()
            : this(true, true)
        {
        }

        public ReorderableListAttribute(bool firstFlag, bool secondFlag)
        {
            FirstFlag = firstFlag;
            SecondFlag = secondFlag;
        }
    }

    // Shows a comment box above a field in the Inspector.
    [System.AttributeUsage(System.AttributeTargets.Field)]
    public class CommentAttribute : PropertyAttribute
    {
        public readonly string Comment;
        public readonly CommentType Type;
        public readonly int Order;

        public CommentAttribute(string comment, CommentType type = CommentType.None, int order = 0)
        {
            Comment = comment;
            Type = type;
            Order = order;
        }
    }
}
