/*
 * Orbits the camera around a target from mouse drag and scroll or a two-finger pinch, keeping yaw
 * in x, pitch in y and a distance, and rebuilding the rotation and position from them in
 * LateUpdate. Start records the starting angles and distance as a default pose.
 * MoveToDefaultPosAndLock eases the camera back to that pose over moveTime and holds it there
 * until UnlockMoveToDefaultPos is called. Block stops all updates until Unblock. A linecast from
 * the target shortens the distance when something lies between the target and the camera.
 */
using UnityEngine;

[AddComponentMenu("Camera-Control/Mouse Orbit with zoom")]
public class CameraRotateController : MonoBehaviour
{
    public Transform target;
    public float distance;
    public float xSpeed;
    public float ySpeed;
    public float xSpeedTouch;
    public float ySpeedTouch;
    public float yMinLimit;
    public float yMaxLimit;
    public float distanceMin;
    public float distanceMax;

    private float x;
    private float y;
    private bool bClicked;
    private bool preventClick;

    float startTime;

    // 화면 회전 이벤트에 카메라 회전이 너무 빨라서 못보는 문제를 해결하기위해 만듦
    bool bMoveToDefaultPos;
    bool bAlreadyMovedToDefaultPos;
    bool bBlock;

    private Vector3 defaultPos = new Vector3();
    float moveTime = 1f;
    private Vector3 StartPos = new Vector3();

    void Start()
    {
        Vector3 angles = transform.eulerAngles;
        x = angles.y;
        y = angles.x;

        transform.position = transform.rotation * new Vector3(0f, 0, -distance);
            
		// The pose is packed as yaw in x, pitch in y and distance in z, and the interpolation
		// reads it back in that layout.
		defaultPos.Set(x, y, distance);
    }

    public void MoveToDefaultPosAndLock()
    {
        bMoveToDefaultPos = true;

        startTime = Time.time;

        // C# % keeps the sign, so 725 becomes 5 and -400 becomes -40. This stops the lerp from
        // spinning through extra turns.
        x = x % 360f;

        StartPos.Set(x, y, distance); //시작위치 백업
    }
    public void UnlockMoveToDefaultPos()
    {
        bMoveToDefaultPos = false;
        bAlreadyMovedToDefaultPos = false;
    }
    public void Block()
    {
        bBlock = true;
    }
    public void Unblock()
    {
        bBlock = false;
    }

    float scrollPos;
    float axelX;
    float axely;

    void LateUpdate()
    {
        if(bBlock)
        {
            return;
        }
		
		if (bMoveToDefaultPos)
        {
            if (bAlreadyMovedToDefaultPos)
            {
                return;
            }
            
			// After moveTime (1 second) the camera snaps exactly to the default. Setting the flag
			// makes later frames return early until the move is unlocked.
			if (Time.time - startTime > moveTime) //시간이 다된경우 그냥 설정
            {
                bAlreadyMovedToDefaultPos = true;
                x = defaultPos.x;
                y = defaultPos.y;
                distance = defaultPos.z;                
            }
            else //움직이는 경우 시작위치->목표위치 움직임
            {
                // The fraction is the elapsed time over moveTime. For example, 0.5 s into a 1 s
                // move gives the midpoint between StartPos and defaultPos.
                Vector3 current = Vector3.Lerp(StartPos, defaultPos, (Time.time-startTime)/moveTime);
                x = current.x;
                y = current.y;
                distance = current.z;
            }

            Quaternion lookrotation = Quaternion.Euler(y, x, 0);
            RaycastHit CheckTarget;
            // The line runs from the target to the camera's position from the previous frame. A
            // hit replaces distance with the distance to the obstacle.
            if (Physics.Linecast(target.position, transform.position, out CheckTarget))
            {
                distance = CheckTarget.distance;
            }
            Vector3 distanceTargeting = new Vector3(0.0f, 0.0f, -distance);
            Vector3 adjustTargetPosition = lookrotation * distanceTargeting + target.position;

            transform.rotation = lookrotation;
            transform.position = adjustTargetPosition;
        }
        else
        {
            if (Input.touchCount >= 2)
            {
                // 카메라 확대 축소
                Touch t1 =  Input.GetTouch(0);
                Touch t2 = Input.GetTouch(1);

                Vector2 t1preTouchPosition = t1.position - t1.deltaPosition;
                Vector2 t2preTouchPosition = t2.position - t2.deltaPosition;

                // This is positive when the fingers spread apart. For example, a previous gap of
                // 100 and a current gap of 150 gives -(100-150)/50 = 1, which later cuts distance
                // by 1.
                scrollPos = -((t1preTouchPosition - t2preTouchPosition).magnitude - (t1.position-t2.position).magnitude) / 50f;

                // Zeroing the axes keeps a pinch from also rotating the camera.
                axelX = 0.0f;
                axely = 0.0f;
            }
            else
            {
                scrollPos = Input.GetAxis("Mouse ScrollWheel") * 5f;
                axelX = Input.GetAxis("Mouse X");
                axely = Input.GetAxis("Mouse Y");
            }
            

            if (Input.GetMouseButton(0) || scrollPos != 0f)
            {
                // A flag set by PreventClick ignores input until the button is released and
                // scrolling stops.
                if (preventClick == true)
                {
                    return;
                }

                // 다른 터치 혹은 클릭 후 하나로 아이패드(마우스 1개접속 기기) 확대축소를 한다거나 할 경우 막는 코드
                if (bClicked == false && scrollPos == 0)
                {
                    bClicked = true;
                    return;
                }

                // Yaw input is multiplied by distance, so a farther camera turns more per unit of
                // input. The touch speeds apply whenever any touch is active.
                x += axelX * (Input.touchCount == 0 ? xSpeed : xSpeedTouch) * distance;
                y -= axely * (Input.touchCount == 0 ? ySpeed : ySpeedTouch);

                y = ClampAngle(y, yMinLimit, yMaxLimit);

                Quaternion rotation = Quaternion.Euler(y, x, 0);

                // The scroll or pinch value is clamped to the distance range before the obstacle
                // check may shorten it.
                distance = Mathf.Clamp(distance - scrollPos, distanceMin, distanceMax);
                RaycastHit hit;
                if (Physics.Linecast(target.position, transform.position, out hit))
                {
                    distance = hit.distance;
                }

                Vector3 negDistance = new Vector3(0.0f, 0.0f, -distance);
                Vector3 position = rotation * negDistance + target.position;

                transform.rotation = rotation;
                transform.position = position;
            }
            else
            {
                // Releasing the button clears both gates for the next press.
                bClicked = false;
                preventClick = false;
            }
		}
	}

    public void PreventClick()
    {
        preventClick = true;
    }

    public static float ClampAngle(float angle, float min, float max)
    {
        // The angle is wrapped by at most one turn and then clamped. For example, -370 becomes -10
        // before clamping to [min, max].
        if (angle < -360F)
            angle += 360F;
        if (angle > 360F)
            angle -= 360F;
        return Mathf.Clamp(angle, min, max);
    }
}
