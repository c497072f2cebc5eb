using UnityEngine;

//GUI интерефейс базы данных
public class DBAdmin : MonoBehaviour
{
    //какое окно показать
    bool isConfig = false;
    bool isTranslation = true;

    string sqlQuery = "INSERT ...";
    string sqlQueryResult = string.Empty;

    void OnGUI()
    {
        if (GUI.Button(new Rect(10, 0, 100, 30), "Переводы"))
        {
            isTranslation = true;
            isConfig = false;
        }
        if (GUI.Button(new Rect(120, 0, 100, 30), "Настройки"))
        {
            isTranslation = false;
            isConfig = true;
        }
        if (GUI.Button(new Rect(230, 0, 100, 30), "SQL"))
        {
            isTranslation = false;
            isConfig = false;
        }
        if (isTranslation)
        {
        }
        else if (isConfig)
        {
        }
        else
        {
            sqlQuery = GUI.TextField(
                new Rect(10, 40, Screen.width - 20, Screen.height - 80),
                sqlQuery
                );

            if (GUI.Button(new Rect(10, Screen.height - 30, 100, 30), "Выполнить"))
            {
            }

            GUI.Label(
                new Rect(120, Screen.height - 30, Screen.width - 120, 30),
                sqlQueryResult
                );
        }
    }
}
