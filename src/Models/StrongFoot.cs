/*
 * Lists strong-foot choices; an unset StrongFoot defaults to Right, its zero value.
 */
namespace FootballBoardV1.Models
{
    public enum StrongFoot { Right, Left, Both }
}
