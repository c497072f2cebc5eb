using System;
using System.Xml.Serialization;

/// <summary>
/// Тригер
/// </summary>
[Serializable]
public enum TrigerTypes
{
    /// <summary>
    /// не сериализуется
    /// </summary>
    UnSerializenle,
    /// <summary>
    /// Контейнер
    /// </summary>
    Container,
    /// <summary>
    /// Изменяет парамаетры
    /// </summary>
    ChangeParam,
    /// <summary>
    /// Диалог
    /// </summary>
    Dialog,
    /// <summary>
    /// Создает обьекты
    /// </summary>
    Creater,
    /// <summary>
    /// Выполняет в метод
    /// </summary>
    Action,
    
}//enum end
