using UnityEngine;

public class MoveSoul : MonoBehaviour
{
    //параметры экрана
    public Transform meshTrans;
    public Vector2 scrPoint;
    
    //параметры объекта на экране
    public float showTime = 0.3f;
    public float distFromCamera = 5;

    //промежуточные переменные
    Vector3 startPos;
    Vector3 inCameraPos;
    Vector3 targetPos;
    float startTime;
    float relativeTime;
    Vector3 oldPos;

    //при инициализации
    void Start()
    {
        if (meshTrans) startPos = meshTrans.position;
        startTime = Time.time;

        UpdateTargetPos();

        if (meshTrans)
        {
			transform.Translate(Vector3.right * -7); //передвинуть на 7 единиц влево по x
			meshTrans.Translate(Vector3.right * 7); //пердвинуть объект вперед по x на величину промежутка
			startPos = meshTrans.localPosition;
            meshTrans.animation["AniSoulMove"].normalizedTime = 0.5f;
            Destroy(gameObject, showTime); //уничтожить игровой объект
        }
        else
        {
            Destroy(gameObject);
            enabled = false;
        }
    }
    public void UpdateTargetPos()
    {
        //вычислить экранную позицию в 3д вне камеры
        float tanAngle = Mathf.Tan(Camera.main.fieldOfView / 360 * Mathf.PI);
        inCameraPos =
            new Vector3((scrPoint.x - Screen.width * 0.5f) * tanAngle * distFromCamera * 2 / Screen.height,
                        -(scrPoint.y - Screen.height * 0.5f) * tanAngle * distFromCamera * 2 / Screen.height,
                        distFromCamera);
    }

    //при обновлении
    void Update()
    {
		//получить указатель на место позицииы в мире
		targetPos = transform.InverseTransformPoint(Camera.main.transform.TransformPoint(inCameraPos));

        //вычислить относительное время
        relativeTime = (Time.time - startTime) / showTime;

        //указанный объект перемещается по сферической траектории
        meshTrans.localPosition = Vector3.Slerp(startPos, targetPos, relativeTime);
        //уменьшить объект
        meshTrans.localScale = Vector3.Lerp(Vector3.one, Vector3.one * 0.5f, relativeTime);
        //объект ориентируется на камуеру
        Vector3 vectDir = meshTrans.position - oldPos;
        if (vectDir.sqrMagnitude > 0)
        {
            meshTrans.rotation = Quaternion.LookRotation(vectDir, Camera.main.transform.position - meshTrans.position);
            oldPos = meshTrans.position;
        }
    }
}
