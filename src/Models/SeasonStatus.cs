/*
 * Lists season stages in declaration order; an unset SeasonStatus defaults to Setup.
 */
namespace FootballBoardV1.Models
{
    public enum SeasonStatus { Setup, Active, Finished }
}
