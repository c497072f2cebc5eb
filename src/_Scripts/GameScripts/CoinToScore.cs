using UnityEngine;

public class CoinToScore : MonoBehaviour
{
	//параметры экрана
    public enum VerticalAlignTypes
    {
        center = 0,
        top = -1,
        bottom = 1
    }
    public enum AlignType
    {
        center = 0,
        right = 1,
        left = -1
    }
	
	//параметры объекта на экране
    public Transform meshTrans;
    public Vector2 scrPoint;
    public float showTime = 0.3f;
    public float distFromCamera = 5;
    public AlignType align = AlignType.left;
    public VerticalAlignTypes vertAlign = VerticalAlignTypes.top;
    
	//промежуточные переменные
    Vector3 startPos;
    Vector3 inCameraPos;
    Vector3 targetPos;
    float startTime;
	float relativeTime;
    
    //при инициализации
    void Start()
    {
        if (meshTrans) startPos = meshTrans.position;
        startTime = Time.time;
		
		//вычислить экранную позицию в 3д вне камеры
        float tanAngle = Mathf.Tan(Camera.main.fieldOfView / 360 * Mathf.PI);
        inCameraPos =
            new Vector3((scrPoint.x + (int)align * Screen.width * 0.5f) * tanAngle * distFromCamera * 2 / Screen.height,
                        -(scrPoint.y + (int)vertAlign * Screen.height * 0.5f) * tanAngle * distFromCamera * 2 / Screen.height,
                        distFromCamera);

        if (meshTrans)
        {
            Destroy(gameObject, showTime + 0.01f); //уничтожить игровой объект
        }
        else
        {
            Destroy(gameObject);
            enabled = false;
        }
    }
    
	//при обновлении
    void Update()
    {
		//получить указатель на место позииции в мире
        targetPos = Camera.main.transform.TransformPoint(inCameraPos);
        //вычислить относительное время
        relativeTime = (Time.time - startTime) / showTime;
        //указанный объект перемещается по сферической траектории
        meshTrans.position = Vector3.Slerp(startPos, targetPos, relativeTime);
        //передвинуть объект ровно вправо (по x)
        meshTrans.position = new Vector3(
            Mathf.Lerp(startPos.x, targetPos.x, relativeTime),
            meshTrans.position.y, 
            meshTrans.position.z
            );
    }
}
