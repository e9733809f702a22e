/*
 * Lists training session phases; an unset TrainingPhase defaults to WarmUp, the first member.
 */
namespace FootballBoardV1.Models
{
    public enum TrainingPhase
    {
        WarmUp,
        Preparatory,
        Main,
        CoolDown,
    }
}
