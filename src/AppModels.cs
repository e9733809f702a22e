/*
 * Defines zone shapes, drill pieces, substitution modes and arrow styles; members number from zero
 * in declaration order.
 */
namespace FootballBoardV1
{
    public enum ZoneShape { Rectangle, Circle }

    public enum DrillElementType {
        BluePlayer,
        OrangePlayer,
        GreenPlayer,
        Cone,
        Ball,
        Goal,
    }

    public enum SubMode { SamePosition, DifferentPosition, ChangeFormation }
    public enum ArrowType { Straight, Curved, Dashed, NoArrow }
}
