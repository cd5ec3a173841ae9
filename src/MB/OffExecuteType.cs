/// <summary>
/// When an offensive skill fires during its shot (the skill table's offtype, by name). NONE: the
/// skill has no offtype (friend and monster skills).
/// </summary>
public enum OffExecuteType
{
    NONE,
    BEGIN,
    TRANSFORM,
    FIRSTHIT,
    SECONDHIT,
    FIRSTMEET_MONSTER,
    FIRSTHIT_MONSTER_STOP,
    HIT_WEEKPOINT,
    EVERY_REF,
    EVERYHIT_WALL,
    ALLHIT_PLAYER,
}
