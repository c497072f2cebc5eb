/*
 * A helper-message trigger that introduces a unit: Awake prefixes hintText with a random
 * translated phrase and the unit's translated name.
 */
using UnityEngine;

public class UnitPresentation : ShowHelperMessage
{
    public Unit forUnit = null;

    /// <summary>
    /// Translated once at class load; each phrase ends in a space.
    /// </summary>
    private static string[] befores = new string[]
    { 
        ClientSQL.GetTranslate("Неужели это") + " ", 
        ClientSQL.GetTranslate("Этот мерзкий запах издает") + " ", 
        ClientSQL.GetTranslate("Осторожно впереди") + " ", 
        ClientSQL.GetTranslate("А этот экземпляр называется") + " ", 
        ClientSQL.GetTranslate("А вот и") + " ",        
        ClientSQL.GetTranslate("На горизонте") +  " ", 
        ClientSQL.GetTranslate("Гляди-ка! Это же") + " " };

    protected override void Awake()
    {
        base.Awake();
        string unitName = "-SomeUnit-";
        if (forUnit != null)
        {
            unitName = ClientSQL.GetTranslate(forUnit.unitName);
        }
        else
        {
            Debug.LogWarning("Не назначен юнит в тригере представления " + name);
        }

        // Random.Range with ints excludes the upper bound, so Random.Range(0, 7) can pick any of
        // the seven phrases.
        hintText = befores[Random.Range(0, befores.Length)] + unitName + "! " + hintText;
    }

    public override float OnTriger(Unit fromUnit, float waitTime)
    {
        // When the firing unit shares forUnit's name, the message is shown as if the active hero
        // had triggered it.
        if (forUnit != null && fromUnit.unitName == forUnit.unitName)
        {
            return base.OnTriger(Hero.activeHero, waitTime);
        }
        else
        {
            return base.OnTriger(fromUnit, waitTime);
        }
    }
}
