/// <summary>
/// Языки
/// </summary>
public enum Languages
{
    /// <summary>
    /// По-русски
    /// </summary>
    rus,
    /// <summary>
    /// In English
    /// </summary>
    eng,
}//enum end

/// <summary>
/// Тип перевода
/// </summary>
public enum TranslateTypes
{
    /// <summary>
    /// None
    /// </summary>
    None,
    /// <summary>
    /// Перевод внешнего вида GUI
    /// </summary>
    GUI,
    /// <summary>
    /// Всплывающее сообщение
    /// </summary>
    Message,
    /// <summary>
    /// Диалог
    /// </summary>
    Dialog,
    /// <summary>
    /// Субтитры
    /// </summary>
    Movie,
    /// <summary>
    /// Описание как например юнитов
    /// </summary>
    Description,
}
