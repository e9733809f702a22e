/*
 * Lists player roles; an unset PlayerRole defaults to Goalkeeper, its zero value.
 */
namespace FootballBoardV1.Models
{
    public enum PlayerRole
    {
        Goalkeeper,
        Defender,
        Midfielder,
        Winger,
        Forward,
    }
}
