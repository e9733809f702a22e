/*
 * Lists field sides; an unset FieldSide defaults to Center, its zero value.
 */
namespace FootballBoardV1.Models
{
    public enum FieldSide { Center, Left, Right }
}
