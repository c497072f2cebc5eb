/// <summary>
/// тип сопровождения
/// </summary>
public enum VoiseTypes
{
    /// <summary>
    /// без музыки
    /// </summary>
    None,
    /// <summary>
    /// системные: атака, побела, команда и тд.
    /// </summary>
    System,
    /// <summary>
    /// Для босса и Гендальфа
    /// </summary>
    Hendalf,
    /// <summary>
    ///для юнитов
    /// </summary>
    Hero
}//enum end
