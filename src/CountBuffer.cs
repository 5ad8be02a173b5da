/// <summary>
/// 增益下标,对应GetBuffer/TriggerBuffer的bufferIndex(2为治疗增益)
/// </summary>
public enum CountBuffer
{
    CrossDomain = 0,
    Power = 1,
    /// <summary>
    /// No member holds 2, so a value of 2 prints as a plain number.
    /// </summary>
    Restriction = 3,
    Doubledamage = 4,
    LockHP = 5,
}
