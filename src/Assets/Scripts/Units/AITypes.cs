using System;


/// <summary>
/// Тип AI юнитов
/// </summary>
public enum AITypes
{
    /// <summary>
    /// без AI
    /// </summary>
    None,
    /// <summary>
    /// Идет в одну сторону, справа на лево или наоборот
    /// </summary>
    MoveForward,
    /// <summary>
    /// Стоит на место
    /// </summary>
    HoldPosition,
    /// <summary>
    /// Движется в сторону героя, атакует если стоит на соседних клетках
    /// </summary>
    MoveToHero,
    /// <summary>
    /// Атакует
    /// </summary>
    Attack,
    /// <summary>
    /// Не передвигается
    /// </summary>
    DoNotMove,
    /// <summary>
    /// Идет назад
    /// </summary>
    MoveBack,
    /// <summary>
    /// Рандомное передвижение по прицелу
    /// </summary>
    Random,
    /// <summary>
    /// Стазу атакует
    /// </summary>
    RangeAttack,
    /// <summary>
    /// Атакует в команде с баффом AttackBuff
    /// </summary>
    BufferAttack,


    //AI for Big Units now against hero without diplomacy
    MoveToHeroForBig = 100,
    /// <summary>
    /// This is implicitly 101 and Dragon is pinned to 102. A member added here would take 102 as
    /// well.
    /// </summary>
    AttackRandomForBig,

    Dragon = 102,


}//enum end
