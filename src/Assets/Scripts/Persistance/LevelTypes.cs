/// <summary>
/// Тип траложения
/// </summary>
public enum LevelTypes
{
    /// <summary>
    /// ничего не загружено
    /// </summary>
    None,
    /// <summary>
    /// Главное меню
    /// </summary>
    MainMenu,

    //level 0 begin
    Level1_1,
    /// <summary>
    /// Values here are implicit, starting at Level1_1 = 2. Inserting a member shifts every later
    /// level.
    /// </summary>
    Level1_2,
    Level1_3,
    Level1_4,

    Level2_1,
    Level2_2,
    Level2_3,
    Level2_4,

    Level3_1,
    Level3_2,
    Level3_3,
    Level3_4,

    Level4_1,
    Level4_2,
    Level4_3,
    Level4_4,

    Level5_1,
    Level5_2,
    Level5_3,
    Level5_4,

    Level6_1,
    Level6_2,
    Level6_3,

    Level7_1,
    Level7_2,
    Level7_3,

    Level8_1,
    Level8_2,
    Level8_3,

    Level9_1,
    Level9_2,
    Level9_3,

    Level10_1,
    Level10_2,
    Level10_3,

    /// <summary>
    /// The last implicit value is Level10_3 = 36. New levels must stay below 99 to avoid clashing
    /// with Level0.
    /// </summary>
    Level0 = 99,
    //L0 end

    //cutscene begin
    ComicsIntro = 100,
    NewGamePreloader = 101,
    Credits = 102,
    Logo = 103,
    Preorder = 104,

    ComicsBirtFlower = 105,
    ComicsForestVictory = 106,
    ComicsIntoTheRiver = 107,
    ComicsToTheMountain = 108,
    ComicsHappyEnd = 109,
     ComicsDragonBorn = 110,

    //end

}//enum end
