/*
 * Lists match kinds; an unset MatchType defaults to League, its zero value.
 */
namespace FootballBoardV1.Models
{
    public enum MatchType
    {
        League,
        Cup,
        Friendly,
    }
}
