/// <summary>
/// Основных методы для работы с базой даннх
/// </summary>
public interface IDataBase
{
    /// <summary>
    /// Получить перевод
    /// </summary>
    /// <param name="key">Оригинальный текст</param>
    /// <param name="type">Тип перевода</param>
    /// <returns></returns>
    string GetTranslate(string key, TranslateTypes type);

    /// <summary>
    /// Получить перевод
    /// </summary>
    /// <param name="key">Оригинальный текст</param>
    /// <param name="type">Тип перевода</param>
    /// <param name="lang">Язык</param>
    /// <returns></returns>
    string GetTranslate(string key, TranslateTypes type, Languages lang);
    /// <summary>
    /// Stores lng_val as the translation of key for this type and language; GetTranslate reads it
    /// back using the same key and type.
    /// </summary>
    void SetTranslate(string key, TranslateTypes type, string lng_val, Languages lang);

    /// <summary>
    /// Загрузить диалог по ID
    /// </summary>
    /// <param name="dialogId">ID</param>
    /// <returns></returns>
    Dialog DialogLoad(int dialogId);

}//interface end
