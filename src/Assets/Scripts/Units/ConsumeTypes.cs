/// <summary>
/// Бонусы в бою
/// </summary>
public enum ConsumeTypes
{
    /// <summary>
    /// Без действия
    /// </summary>
    None,
    /// <summary>
    /// +Soul
    /// </summary>
    Soul,
    /// <summary>
    ///  -1 случайного
    /// </summary>
    TurnBack,
    /// <summary>
    /// Лечит текущего существа
    /// </summary>
    Heal,
    /// <summary>
    /// наносит урон переднему или если свободно оставляет взрывную бомбу
    /// </summary>
    Bomd,
    /// <summary>
    /// прокачивает существо до максимального
    /// </summary>
    LevelUp,
    /// <summary>
    /// Запасной щит, предпоследний удар не проходит
    /// </summary>
    Shield,
    /// <summary>
    /// +Soul и горшочек со сладостямии
    /// </summary>
    Cookies,
    /// <summary>
    /// All values are implicit: Mine = 8, Paralyze = 9, SuperChest = 10, Mortire = 11. Inserting or
    /// reordering members changes them.
    /// </summary>
    Mine,
    /// <summary>
    /// Парализует ВСЕХ
    /// </summary>
    Paralyze,
    SuperChest,
    Mortire,


}//enum end
