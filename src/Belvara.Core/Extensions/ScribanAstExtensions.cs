/*
 * Converts Scriban text positions and spans into the project's SourcePosition and SourceRange, and
 * walks ScriptNode trees: down through all descendants or the last branch, up through ancestors,
 * or toward the node nearest a source position. FindMostSpecific does the most work. It
 * binary-searches a node's children by start position and descends into any child whose span holds
 * the position. Failing that, it keeps the child closest by line distance, with column distance as
 * the tie-breaker. The private comparison helpers compare lines before columns and treat both span
 * ends as inclusive.
 */
using Belvara.Core.Models;
using Scriban.Parsing;
using Scriban.Syntax;

namespace Belvara.Core.Extensions;

internal static class ScribanAstExtensions
{
    /// <summary>
    /// Line and column are copied unchanged, so SourcePosition keeps Scriban's numbering.
    /// </summary>
    public static SourcePosition ToPosition(this TextPosition position)
    {
        return new SourcePosition(position.Line, position.Column);
    }

    public static SourceRange ToRange(this SourceSpan span)
    {
        return new SourceRange(span.Start.ToPosition(), span.End.ToPosition());
    }

    /// <summary>
    /// Yields matches in pre-order: the node before its descendants, with children in index order.
    /// A null node or null child yields nothing, because each recursive call checks for null first.
    /// </summary>
    public static IEnumerable<T> FindAll<T>(this ScriptNode? node) where T : ScriptNode
    {
        if (node == null)
        {
            yield break;
        }

        if (node is T nodeOfType)
        {
            yield return nodeOfType;
        }

        foreach (var child in node.Children)
        {
            foreach (var result in child.FindAll<T>())
            {
                yield return result;
            }
        }
    }

    /// <summary>
    /// Yields the node itself if it matches, then each matching ancestor from nearest to the root.
    /// </summary>
    public static IEnumerable<T> FindSelfOrParents<T>(this ScriptNode node) where T : ScriptNode
    {
        if (node is T self)
        {
            yield return self;
        }

        while (node.Parent != null)
        {
            node = node.Parent;

            if (node is T parent)
            {
                yield return parent;
            }
        }
    }

    /// <summary>
    /// Follows the last non-null child at each level and returns the deepest node reached. A
    /// childless node is returned as is, but a node whose child slots are all null yields its
    /// parent instead.
    /// </summary>
    public static ScriptNode? FindLast(this ScriptNode node)
    {
        while (node.ChildrenCount > 0)
        {
            ScriptNode? child = null;

            for (var i = node.ChildrenCount - 1; i >= 0 && child == null; i--)
            {
                child = node.GetChildren(i);
            }

            if (child == null)
            {
                return node.Parent;
            }

            node = child;
        }

        return node;
    }

    public static ScriptNode? FindMostSpecific(this ScriptNode node, SourcePosition position)
    {
        return node.FindMostSpecific(position, 0, node.ChildrenCount - 1);
    }

    private static ScriptNode? FindMostSpecific(this ScriptNode node, SourcePosition position, int lowerBound, int upperBound)
    {
        if (node.ChildrenCount == 0)
        {
            return node;
        }

        // Recursion only reaches children whose span is empty or includes the position, so this
        // null exit can trigger only for the initial node.
        if (!node.Span.IsEmpty && !node.Span.Includes(position))
        {
            return null;
        }

        ScriptNode? closestChild = null;
        var minLineDistance = int.MaxValue;
        var minColumnDistance = int.MaxValue;

        while (lowerBound <= upperBound)
        {
            var index = lowerBound + (upperBound - lowerBound) / 2;

            // Null child slots are skipped by probing from the midpoint down to the lower bound,
            // then from the midpoint up to the upper bound. The bounds still move relative to the
            // midpoint, not to the slot actually used.
            ScriptNode? child = null;

            for (var i = index; i >= lowerBound && child == null; child = node.GetChildren(i), i--)
            {
                // just assignment via for loop
            }

            for (var i = index; i <= upperBound && child == null; child = node.GetChildren(i), i++)
            {
                // just assignment via for loop
            }

            // Every slot left in the search range is null.
            if (child == null)
            {
                return node;
            }

            // An empty span counts as a match, so such a child is descended into whenever it is
            // probed.
            if (child.Span.IsEmpty || child.Span.Includes(position))
            {
                return child.FindMostSpecific(position);
            }

            // Line distance takes priority; column distance only breaks ties between equally close
            // lines.
            var (lineDistance, columnDistance) = child.Span.GetDistanceTo(position);

            if (lineDistance < minLineDistance)
            {
                minLineDistance = lineDistance;
                minColumnDistance = columnDistance;

                closestChild = child;
            }
            else if (lineDistance == minLineDistance && columnDistance < minColumnDistance)
            {
                minColumnDistance = columnDistance;

                closestChild = child;
            }

            // The children must be ordered by start position. A child starting at or after the
            // position sends the search left; any other child sends it right.
            if (child.Span.Start.AfterOrEqual(position))
            {
                upperBound = index - 1;
                continue;
            }

            lowerBound = index + 1;
        }

        // The first non-containing probe always sets closestChild, so the node itself is returned
        // only when no child was probed.
        return closestChild ?? node;
    }

    /// <summary>
    /// The line part is the gap to the nearer span edge and is zero inside the span. The column
    /// part is the plain difference between the same two positions' columns.
    /// </summary>
    private static (int LineDistance, int ColumnDistance) GetDistanceTo(this SourceSpan span, SourcePosition position)
    {
        if (!span.Start.BeforeOrEqual(position))
        {
            return (span.Start.Line - position.Line, span.Start.Column - position.Column);
        }

        if (!span.End.AfterOrEqual(position))
        {
            return (position.Line - span.End.Line, position.Column - span.End.Column);
        }

        return (0, 0);
    }

    /// <summary>
    /// Inclusive at both ends, so a position equal to the span's end counts as inside.
    /// </summary>
    private static bool Includes(this SourceSpan span, SourcePosition position)
    {
        return span.Start.BeforeOrEqual(position) && span.End.AfterOrEqual(position);
    }

    /// <summary>
    /// Columns decide only when both positions are on the same line.
    /// </summary>
    private static bool BeforeOrEqual(this TextPosition scribanPosition, SourcePosition position)
    {
        return scribanPosition.Line < position.Line
               || (scribanPosition.Line == position.Line && scribanPosition.Column <= position.Column);
    }

    private static bool AfterOrEqual(this TextPosition scribanPosition, SourcePosition position)
    {
        return scribanPosition.Line > position.Line
               || (scribanPosition.Line == position.Line && scribanPosition.Column >= position.Column);
    }
}
