/*
 * Lists the formations on offer; an unset FormationType defaults to F442, its zero value.
 */
using System.Windows;

namespace FootballBoardV1.Models
{
    public enum FormationType
    {
        F442,
        F433,
        F352,
        F4231,
    }
}
