/*
 * Feedback form that replaces the pause menu: instead of calling the base Start it only takes
 * control, so no pause or 3D portrait is set up. OnGUI draws a note area, an email field and three
 * buttons each frame. Send tries Mailer and falls back to appending the note to a local file.
 * Activate checks the same text and email as a code. All fields are static, so the typed note and
 * email survive closing and reopening the form.
 */
using UnityEngine;
using System.IO;
using System.Text;
using System;

public class MenuFeedback : MenuGame
{
    private static string feedbackFileName = "feedback.txt";
    /// <summary>
    /// Holds the result of the last Mailer attempt and is written only by ButtonSendNote.
    /// </summary>
    private static bool isSended = true;
    private static string noteText = string.Empty;
    private static int messageGUIDepth = 1;
    private static string email = string.Empty;
    /// <summary>
    /// Becomes true on the first click into the email field, when the placeholder is wiped, and is
    /// never reset afterwards.
    /// </summary>
    private static bool isEmailClick = false;
    /// <summary>
    /// Turned off while the wrong-code popup is open and turned back on by that popup's callback or
    /// by Start.
    /// </summary>
    private static bool isEnabled = true;

    private static string lng_cancel = ClientSQL.GetTranslate("Отмена");
    private static string lng_code = ClientSQL.GetTranslate("Активировать");
    private static string lng_send = ClientSQL.GetTranslate("Отправить");
    private static string lng_noteSended = ClientSQL.GetTranslate("Сообщение отправлено. Спасибо за Ваш отзыв!");
    private static string lng_noteSaved = ClientSQL.GetTranslate("Отзыв добавлен в файл") + " " + feedbackFileName;
    private static string lng_noteBlank = ClientSQL.GetTranslate("Хотите отправить пустое сообщение? Напишите хотя бы пару строк для разработчиков!");
    private static string lng_wrongCode = ClientSQL.GetTranslate("Ошибка активации! Неправильный текст или e-mail!");
    
    /// <summary>
    /// Puts the translated placeholder into the email field only when it is empty, so an address
    /// typed earlier is kept.
    /// </summary>
    protected override void Start() {
        Engine.GetControll();
        Engine.isShowNoteForm = true;
        if (email == string.Empty)
            email = ClientSQL.GetTranslate("Напишите email, чтобы получать новости.");
        isEnabled = true;
    }
    
    protected override void OnGUI() {
        GUI.depth = 2;
        GUI.skin = Global.activeObj.gameSkin;
        GUI.enabled = isEnabled;

        // Below 600 px of height everything is scaled around the screen centre, e.g. 480 px gives
        // 0.8, so the 640x480 window still fits.
        if (Screen.height < 600) {
            float scale = Screen.height / 600f;
            GUIUtility.ScaleAroundPivot(new Vector2(scale, scale), new Vector2(Screen.width * 0.5f, Screen.height * 0.5f));
        }

        Rect pos = new Rect(Screen.width * 0.5f - 320, Screen.height * 0.5f - 240, 640, 480);
        GUI.Box(pos, string.Empty, GUI.skin.window);

        // The note area is inset 20 px and leaves 100 px (380 of 480) for the email field and the
        // button row.
        pos = new Rect(pos.x + 20, pos.y + 20, pos.width - 40, pos.height - 100);
        noteText = GUI.TextArea(pos, noteText);

        pos.y += pos.height + 20;
        pos.height = 40;
        // The field's text passes through StringUtils.getFileName on every frame before it is
        // stored.
        email = StringUtils.getFileName(GUI.TextField(pos, email));
        Event curEvent = Event.current;
        // The TextField has already marked the click as Used, so a used event inside its rect
        // means the field was clicked; the placeholder is cleared only that first time.
        if (curEvent.type == EventType.Used && !isEmailClick && pos.Contains(curEvent.mousePosition)) {
            email = string.Empty;
            isEmailClick = true;
        }

        if (curEvent.isKey && curEvent.keyCode == KeyCode.Escape) {
            SoundMaster.PlayUISound(Defaults.instance.soundButtonUndo);
            CloseMenu();
        }

        pos.y += pos.height + 20;
        // Three equal buttons share the row with 20 px gaps: (600 - 40) * 0.33 = 184.8 px each.
        pos.width = (pos.width - 40) * 0.33f;
        GUI.SetNextControlName("feedback" + lng_send);
        if (GUI.Button(pos, lng_send, GUI.skin.GetStyle("ButtonGreen")) ||
            Joystick.IsButton(pos, "feedback" + lng_send)) {
            SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);
            // The note is treated as blank when the text is empty and the email is empty or still
            // the unclicked placeholder; confirming sends anyway and cancelling does nothing.
            if (noteText == string.Empty && (email == string.Empty || !isEmailClick)) {
                MenuConfirm.Create(lng_noteBlank, lng_send, gameObject, GUI.depth - 1, new VoidFunction(ButtonSendNote), new VoidFunction(delegate { }));
            } else {
                ButtonSendNote();
            }
        }

        pos.x += pos.width + 20;
        GUI.SetNextControlName("feedback" + lng_code);
        if (GUI.Button(pos, lng_code) || Joystick.IsButton(pos, "feedback" + lng_code)) {
            // A non-null backer means the code matched: the form closes before the award is given.
            // On failure the form stays open but disabled until the info popup's callback
            // re-enables it.
            Awards.Backer getBacker = Awards.InputCode(noteText, email);
            if (getBacker != null) {
                SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);
                CloseMenu();
                Awards.AwardTo(getBacker);
            } else {
                SoundMaster.PlayUISound(Defaults.instance.soundButtonUndo);
                isEnabled = false;
                MenuInfo.Create(lng_wrongCode, gameObject, 0, delegate { isEnabled = true; });
            }
        }

        pos.x += pos.width + 20;
        GUI.SetNextControlName("feedback" + lng_cancel);
        if (GUI.Button(pos, lng_cancel, GUI.skin.GetStyle("ButtonRed")) ||
            Joystick.IsButton(pos, "feedback" + lng_cancel)) {
            SoundMaster.PlayUISound(Defaults.instance.soundButtonUndo);
            CloseMenu();
        }
    }

    /// <summary>
    /// Writes a bilingual header with the configured mail address when the file does not exist,
    /// otherwise appends. It then adds the subject, level name, turn counters, difficulty and note.
    /// The note is cleared only when writing succeeds, any exception message is shown in a popup,
    /// and the form stays open either way.
    /// </summary>
    private void ButtonSaveNote() {
        StreamWriter writer = null;
        try {

            if (!System.IO.File.Exists(feedbackFileName)) {
                writer = new StreamWriter(feedbackFileName, false, Encoding.UTF8);
                writer.WriteLine("Send your notes to our email address: " + ClientSQL.GetConfigParam("mail"));
                writer.WriteLine("Thank you for your feedback!");
                writer.WriteLine();
                writer.WriteLine("Отправте ваши заметки на наш электронный адресс: " + ClientSQL.GetConfigParam("mail"));
                writer.WriteLine("Спасибо за ваш отзыв!");
            } else {
                writer = new StreamWriter(feedbackFileName, true, Encoding.UTF8);
            }
            writer.WriteLine("\n\n" + GetNoteSubj());
            writer.WriteLine(ClientSQL.GetTranslate(Application.loadedLevelName));
            writer.WriteLine("froward_{0} turn_{1} difficult_{2}", Engine.forwardTurnNumber, Engine.turnNumber, Global.difficultLevel);
            writer.Write(noteText);
            writer.Flush();
            writer.Close();
            noteText = string.Empty;

            MenuInfo.Create(lng_noteSaved, Global.activeObj.gameObject, messageGUIDepth, delegate { });
        } catch (Exception e) {
            MenuInfo.Create(e.Message, Global.activeObj.gameObject, messageGUIDepth, delegate { });
        } finally {
            if (writer != null)
                writer.Close();
        }
    }

    /// <summary>
    /// On success it clears the note, shows a thank-you popup and closes. If Mailer reports
    /// failure, the same data is saved to the file instead.
    /// </summary>
    private void ButtonSendNote() {
        isSended = Mailer.SendMessage(GetNoteSubj(), ClientSQL.GetTranslate(Application.loadedLevelName) + " forward_" + Engine.forwardTurnNumber + " turn_" + Engine.turnNumber + " difficult_" + Global.difficultLevel + "\n" + noteText + "\nsender email: " + email);
        if (!isSended) {
            ButtonSaveNote();
        } else {
            noteText = string.Empty;

            MenuInfo.Create(lng_noteSended, Global.activeObj.gameObject, messageGUIDepth, delegate { });
            CloseMenu();
        }
    }

    private string GetNoteSubj() {
        return Global.profile + " game version " + Global.buildVersion;
    }

    /// <summary>
    /// Opened over the game object holding Engine, it clears the note flag; otherwise it expects a
    /// Menu component on the object and shows its GUI again.
    /// </summary>
    public override void CloseMenu() {
        DestroyMenu();
        if (gameObject.GetComponent<Engine>()) {
            Engine.isShowNoteForm = false;
        } else {
            gameObject.GetComponent<Menu>().isShowGUI = true;
        }
    }

    /// <summary>
    /// Only releases control and removes the component; no unpause or portrait teardown is needed,
    /// because Start never set them up.
    /// </summary>
    private void DestroyMenu() {
        Engine.FreeControll();
        Destroy(this);
    }
}
