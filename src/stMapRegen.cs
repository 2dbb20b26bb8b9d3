/// <summary>
/// Holds the settings for one regeneration entry: an identifier, a wave flag, a child name, a
/// movement mode with position and ranges, a path action with its timing, a replacement movement
/// mode, a retarget identifier, a skill index, a creation rotation and an effect name; Copy
/// transfers all of them from another entry.
/// </summary>
public struct stMapRegen
{
    public enum e_MoveAI
    {
        none,
        moveDown,
        path,
        patrol,
        roaming,
        reTarget,

        escape,
    }

    public enum e_PathAction
    {
        none,
        stop,
        attack,
        remove,
        skill,
        moveAIChange,
        moveRegenPoint,

        etc,
    }

    public enum e_RegenType
    {
        reSpawn,
        spawn,
        once

    }

    public string strIndex;
    public bool bWave;

    public string strChild;
    /// <summary>
    /// Since none is the first member of both enums, a default-constructed entry has eMoveAI and
    /// ePathAction set to none.
    /// </summary>
    public e_MoveAI eMoveAI;
    public UnityEngine.Vector3 v3Position;
    public float fRange;
    public float fRoamingRange;
    public e_PathAction ePathAction;
    public float fPathActionTime;
    public float fReTargetTime;
    public e_MoveAI eMoveAIChange;
    public string strRetargetIndex;

    public int iSkillIndex;
    public UnityEngine.Vector3 v3CreateRotation;
    public string strRegenEffect;

    /// <summary>
    /// Overwrites all fifteen fields from the argument; the string fields end up sharing the
    /// argument's references, while the enums, numbers and vectors are copied by value.
    /// </summary>
    public void Copy(stMapRegen _stMapRegen)
    {
        strIndex = _stMapRegen.strIndex;
        bWave = _stMapRegen.bWave;

        strChild = _stMapRegen.strChild;
        eMoveAI = _stMapRegen.eMoveAI;
        v3Position = _stMapRegen.v3Position;
        fRange = _stMapRegen.fRange;
        fRoamingRange = _stMapRegen.fRoamingRange;
        ePathAction = _stMapRegen.ePathAction;
        fPathActionTime = _stMapRegen.fPathActionTime;
        fReTargetTime = _stMapRegen.fReTargetTime;
        eMoveAIChange = _stMapRegen.eMoveAIChange;
        strRetargetIndex = _stMapRegen.strRetargetIndex;

        iSkillIndex = _stMapRegen.iSkillIndex;
        v3CreateRotation = _stMapRegen.v3CreateRotation;
        strRegenEffect = _stMapRegen.strRegenEffect;
    }
}
