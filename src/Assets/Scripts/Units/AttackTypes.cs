/// <summary>
/// Тип атаки
/// </summary>
public enum AttackTypes
{
    /// <summary>
    /// без атаки
    /// </summary>
    None,
    /// <summary>
    /// Одна цель
    /// </summary>
    Point,
    /// <summary>
    /// Левая линия
    /// </summary>
    Line,
    /// <summary>
    /// Все цели
    /// </summary>
    AllAround,

    /// <summary>
    /// 3х3 взырв по прицелу
    /// </summary>
    Explosion9 = 5,
    /// <summary>
    /// 1+4 крест по прицелу
    /// </summary>
    Cross5,
    /// <summary>
    /// 2 клетки слева направо
    /// </summary>
    Slash2,
    /// <summary>
    /// 3 клетки
    /// </summary>
    Slash3,

    /// <summary>
    /// Лечение одной выбранной цели
    /// </summary>
    HealPoint = 9,
    /// <summary>
    /// 1+4 крест по прицелу лечение
    /// </summary>
    HealCross5,
    /// <summary>
    /// 3х3 взрыв по прицелу лечение
    /// </summary>
    HealExplosion9,
    /// <summary>
    ///  2 клетки лечение
    /// </summary>
    HealSlash2,


    /// <summary>
    /// Первоначальный выстрел со сдвигом по Y
    /// </summary>
    FwdPointInit = 13,
    /// <summary>
    /// первый удар сразу как добрались до места назначения
    /// </summary>
    FwdPointFirst,
    /// <summary>
    /// Полная линия по X по одному удалению
    /// </summary>
    FwdLineRange,


    /// <summary>
    /// Назначается бафф на аттак юнита до след действия
    /// </summary>
    BuffPoint = 16,
    /// <summary>
    /// This is implicitly 17, after BuffPoint = 16. The gaps before 5, 9, 13 and 16 let each group
    /// keep fixed numbers.
    /// </summary>
    CustomForBoss,


    //атаки для боссов



    PointForBig = 100 + 16,
    /// <summary>
    /// The rest of this group follows implicitly: LineForBig = 117, AllForBig = 118, X3PointForBig
    /// = 119, Cross5ForBig = 120, HealPointForBig = 121. Reordering or inserting members renumbers
    /// them.
    /// </summary>
    LineForBig,
    AllForBig,
    X3PointForBig,
    Cross5ForBig,

    /// <summary>
    /// This is 121. The 116-based range stays clear of the regular attacks, which end at
    /// CustomForBoss = 17.
    /// </summary>
    HealPointForBig,



}//enum end

/// <summary>
/// Тип активации юнитов
/// </summary>
public enum ActivationTypes
{
    /// <summary>
    /// Своя клетка
    /// </summary>
    OnTile,
    /// <summary>
    /// Свой Y
    /// </summary>
    OnGorizontalLine,
    /// <summary>
    /// Нахожусь в определенном месте
    /// </summary>
    OnSelectPoints,
}//enum end
