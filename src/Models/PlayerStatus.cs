/*
 * Lists availability states; an unset PlayerStatus defaults to Healthy, its zero value.
 */
namespace FootballBoardV1.Models
{
    public enum PlayerStatus
    {
        Healthy,
        Injured,
        Sick,
        Suspended,
        Loaned,
        Left,
    }
}
