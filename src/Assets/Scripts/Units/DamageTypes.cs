/// <summary>
/// Типы атакующих действий
/// </summary>        
public enum DamageTypes
{
    /// <summary>
    /// Физ
    /// </summary>
    Physic,
    /// <summary>
    /// Маг
    /// </summary>
    Magic,

}//enum end
