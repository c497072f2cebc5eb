/// <summary>
/// Сложность игры
/// </summary>
public enum DifficultTypes
{
    /// <summary>
    /// Игра для пацифистов, быстро проиграть сложно
    /// </summary>
    Easy,

    /// <summary>
    /// Игра на пол пути
    /// </summary>
    Normal,

    /// <summary>
    /// Игра для Культистов, быстро проиграть легко
    /// </summary>
    Hard,

}//enum end
