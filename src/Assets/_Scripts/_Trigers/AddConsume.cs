/*
 * A pickup trigger that adds one consumable of consumeType. For a player unit with room left, the
 * trigger leaves the arrays and a coroutine waits out the wait and delay times. It then adds the
 * item and destroys the trigger; a soul also puts a new FireOfSoul at the front of the active
 * souls. With no room, a random line is shown above the active hero, OnTriger returns 0 and the
 * trigger stays. A non-player unit removes the trigger with its effects cleared and adds nothing.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class AddConsume : DynamicTriger
{
	public ConsumeTypes consumeType;
    //---------------------------------------------------------------
    public static string[] lng_noMoreItems = {	ClientSQL.GetTranslate("Этого у меня и так навалом"),
												ClientSQL.GetTranslate("А класть то это некуда!"),
												ClientSQL.GetTranslate("Слишком много такого... добра"),
												ClientSQL.GetTranslate("Ну куда я это всё засуну?"),
												ClientSQL.GetTranslate("Я вам что склад передвижной?"),
												ClientSQL.GetTranslate("Зря жадничал, на тот свет не заберу"),
												ClientSQL.GetTranslate("Вещь хорошая, жаль места нет")};
	private static float messageShowTime = 3;
    //---------------------------------------------------------------
    public override TrigerTypes trigerType
    {
        get { return TrigerTypes.ChangeParam; }
    }
	//---------------------------------------------------------------
	public override float OnTriger(Unit fromUnit, float waitTime)
	{
		if (fromUnit.team == TeamTypes.Player)
		{
			if (Consumes.IsCanAddConsume(consumeType))
			{
				RemoveFromArrays();
				StartCoroutine(AddConsumeAfter(fromUnit, waitTime));
			}
			else
			{
				// The hint starts 0.7 units above the hero's rendered object. It is parented to
				// the hero's first child so it follows the hero.
				Toking hint = Toking.CreateTokingHint(Hero.activeHero.objectRender.transform.position + Vector3.up * 0.7F,
												 new GUIContent(lng_noMoreItems[Random.Range(0, lng_noMoreItems.Length)]), messageShowTime);

				hint.transform.parent = Hero.activeHero.transform.GetChild(0);

				return 0;
			}
		}
		else
		{
			RemoveFromArrays();
            // Both effect fields are nulled before base.OnTriger runs, so the trigger no longer
            // references any show effect when a non-player unit takes it.
            showEffect = null;
            showUnitEffect = null;
			Destroy(gameObject, waitTime + delayTime + 0.1F);
		}
		
		return base.OnTriger(fromUnit, waitTime);
	}
    //---------------------------------------------------------------
    private IEnumerator AddConsumeAfter(Unit fromUnit, float waitTime)
    {
		yield return new WaitForSeconds(waitTime + delayTime);
		
		if (consumeType == ConsumeTypes.Soul)
			Engine.activeSouls.Insert(0, new FireOfSoul(1));
		
        Consumes.ChangeCountOf(consumeType, 1);
		    
        Destroy(gameObject);
    }
    //---------------------------------------------------------------
    public override int Serialize(int i, int j, Stream stream)
    {
        if (base.Serialize(i, j, stream) == 1)
        {
            // The length byte is fixed at 4 for the single consumeType int.
            stream.WriteByte(4);
			Serializer.SerializeInt((int) consumeType, stream);
            return 1;
        }
        return 0;
    }
    //---------------------------------------------------------------
    public override void RestoreFromData(ref int index, byte[] data)
    {
        // Skips the length byte and reads the consume type back as an int.
        index++;
		consumeType = (ConsumeTypes) Serializer.GetInt(ref index, data);
    }
    //---------------------------------------------------------------
}
