/*
 * Lists test kinds; an unset value is Sprint10m, and ToString returns names verbatim, underscores
 * included.
 */
namespace FootballBoardV1.Models
{
    public enum PhysicalTestType
    {
        Sprint10m,
        Sprint30m,
        Sprint50m,
        YoYo,
        BeepTest,
        Standing_Jump,
        Running_Jump,
        CoordLadder,
        BallControl,
        Dribbling,
        ShootingAccuracy,
        Heading,
        Passing,
        Custom,
    }
}
