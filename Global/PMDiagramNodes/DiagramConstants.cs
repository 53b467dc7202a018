/*
 * Holds compile-time integer sizes and margins for diagram action nodes, action groups and static
 * blocks.
 */
namespace Global.PMDiagramNodes
{
    public class DiagramConstants
    {
        public const int ActionWidth = 166;
        public const int ActionHeight = 48;
        public const int ActionMargin = 4;

        public const int ActionGroupBorder = 10;

        public const int StaticBlockSize = 80;
    }
}
