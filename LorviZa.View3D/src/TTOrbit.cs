/*
 * Orbit camera that, while left Alt and the left mouse button are held, turns around
 * PivotTransform with mouse motion and zooms with the scroll wheel. Update tracks the button,
 * RotateAxes reads the mouse axes, and Orbit turns them into a new target rotation before passing
 * the scroll value to Zoom. Zoom rebuilds the position as m_orbitDistance behind the pivot along
 * the current rotation, then pulls it inside a sphere at the world origin. m_targetRotation and
 * m_orbitDistance carry state between calls, and Start must run before Zoom because it fetches the
 * Camera.
 */
using UnityEngine;
using UnityEngine.Rendering;
using Battlehub.Utils;

public class TTOrbit : MonoBehaviour
{  
    [SerializeField]
    private float m_rotationSensitivity = 1.0f;

    [SerializeField]
    private float m_minOrthoSize = 0.01f;
    [SerializeField]
    private float m_maxOrthoSize = 10000.0f;
    [SerializeField]
    private float m_zoomSensitivity = 1.0f;

    [SerializeField]
    private float m_orbitDistance = 5;

    /// <summary>
    /// Radius of a sphere centred on the world origin, since ClampPosition tests position.magnitude
    /// and uses a zero sphere centre.
    /// </summary>
    [SerializeField]
    private float m_boundingSphereRadius = 10000;
    [SerializeField]
    private float m_freeMovementSmoothSpeed = 10;
    [SerializeField]
    private float m_freeRotationSmoothSpeed = 10;

    
    public Transform PivotTransform;
    [SerializeField]
    private bool m_rotationInvertX;
    [SerializeField]
    private bool m_rotationInvertY;

    /// <summary>
    /// Orbit builds on this rather than on the transform, so small increments still add up when
    /// cameraRot skips a negligible write.
    /// </summary>
    private Quaternion m_targetRotation;
    private Vector3 m_targetPosition;


    private bool isMouseDown;


    public Vector3 BasePivot
    {
        get { return PivotTransform.position; }
        set {
            PivotTransform.position = value; 
            // Turning toward the new pivot and syncing m_targetRotation keeps the next Orbit from
            // snapping back to the old facing.
            transform.LookAt(PivotTransform);
            m_targetRotation = transform.rotation;
        }
    }

    public Vector3 Pivot
    {
        get { return BasePivot; }
        set 
        {
            BasePivot = value;
            // Distance is measured to the current camera position, so setting the pivot
            // keeps the camera where it is and only changes the radius used by the next Zoom.
            m_orbitDistance = (Pivot - cameraPos).magnitude;
        }
    }

    private bool m_constantZoomSpeed = false;

    bool canZoom = true;

    Camera camera;
    void Start()
    {
        camera = GetComponent<Camera>();
        m_targetRotation = transform.rotation;
    }

    Vector3 cameraPos
    {
        get { return transform.position; }
        set
        {
            if (value == cameraPos)
            {
                return;
            }
            transform.position = value;
        }
    }

    Quaternion cameraRot
    {
        get { return transform.rotation; }
        set
        {
            cameraRot.Normalize();
            value.Normalize();
            // q and -q are the same rotation, so the absolute dot is compared, and a value this
            // close to 1 means the write is skipped.
            float dot = Quaternion.Dot(cameraRot, value);
            if(dot < 0)
            {
                dot = -dot;
            }
           
            if (dot > 0.999994f)
            {
                return;
            }
            transform.rotation = value;
        }
    }

    private void RotateAxes()
    {
        float deltaX             = Input.GetAxis("Mouse X");
        float deltaY             = Input.GetAxis("Mouse Y");
        float deltaZ             = Input.GetAxis("Mouse ScrollWheel");

        Orbit(deltaX, deltaY, deltaZ);
    }

    public virtual void Orbit(float deltaX, float deltaY, float deltaZ)
    {

        if (deltaX == 0 && deltaY == 0 && deltaZ == 0)
        {
            return;
        }

        if (m_rotationInvertY)
        {
            deltaY = -deltaY;
        }
        if (m_rotationInvertX)
        {
            deltaX = -deltaX;
        }

        deltaX *= m_rotationSensitivity;
        deltaY *= m_rotationSensitivity;
        deltaZ *= m_rotationSensitivity;

        // Equivalent to Euler(0, deltaX, 0) * target * Euler(-deltaY, 0, 0): yaw about the world Y
        // axis, pitch about the camera's local X axis.
        m_targetRotation = Quaternion.Inverse(Quaternion.Euler(deltaY, 0, 0) * Quaternion.Inverse(m_targetRotation) * Quaternion.Euler(0, -deltaX, 0));
        
        cameraRot = m_targetRotation;

        // With an identity rotation the move lies purely on the view axis, so it only changes
        // m_orbitDistance.
        Zoom(deltaZ, Quaternion.identity, 0.0f);
    }

    public void Zoom(float deltaZ, Quaternion rotation, float epsilonSq)
    {
        if (!canZoom)
        {
            deltaZ = 0f;
        }

        if (camera.orthographic)
        {
            // Shrinks the size proportionally, so deltaZ 0.1 leaves 90% of it before the clamps.
            camera.orthographicSize -= deltaZ * (camera.orthographicSize);
            if (camera.orthographicSize < m_minOrthoSize)
            {
                camera.orthographicSize = m_minOrthoSize;
            }
            if (camera.orthographicSize > m_maxOrthoSize)
            {
                camera.orthographicSize = m_maxOrthoSize;
            }
        }

        Vector3 move = rotation * Vector3.forward * deltaZ;
        if (m_constantZoomSpeed)
        {
            move *= m_zoomSensitivity * 10;
        }
        else
        {
            // Example: sensitivity 1, distance 5, deltaZ 0.1 gives max(10, 5) * 0.1 = 1, so the
            // distance drops to 4, and steps grow once the camera is far away.
            move *= Mathf.Max(m_zoomSensitivity * 10, Mathf.Abs(m_orbitDistance));
        }
        m_orbitDistance -= move.z;
        // Depth goes into the distance; any sideways offset left over is applied in camera space
        // below.
        move.z = 0;

        Vector3 vector = new Vector3(0, 0, -m_orbitDistance);
        // Places the camera m_orbitDistance units behind the pivot along the camera's back axis.
        m_targetPosition = transform.TransformVector(move) + cameraRot * vector + PivotTransform.position;
        // Clamping moves the target, so the distance is recomputed to keep later zooms consistent
        // with the real position.
        if (ClampPosition(Pivot, ref m_targetPosition))
        {
            RecalculateOrbitDistance(m_targetPosition);
        }

        if (!MathHelper.Approximately(m_targetPosition, cameraPos, epsilonSq))
        {
            cameraPos = m_targetPosition;
        }
    }

    private bool ClampPosition(Vector3 origin, ref Vector3 position)
    {
        if (position.magnitude <= m_boundingSphereRadius)
        {
            return false;
        }

        Vector3 back = origin - position;
        if (back == Vector3.zero)
        {
            position = position.normalized * m_boundingSphereRadius;
        }
        else
        {
            Vector3 normalized = back.normalized;
            Vector3 s0 = Vector3.zero;
            // Example: pivot at the origin and radius 10000 give t = -10000, placing the camera
            // 10000 units out along the direction of its original position.
            float t = RaySphereIntertsect(origin, normalized, s0, m_boundingSphereRadius);
            if (t == -1)
            {
                position = position.normalized * m_boundingSphereRadius;
            }
            else
            {
                position = origin + normalized * t;
            }

        }

        return true;
    }

    /// Compute the distance at which the ray intersect the sphere.
    /// @param  r0  The origin of ray.
    /// @param  rd  The direction of the ray.
    /// @param  s0  The center of the sphere.
    /// @param  sr  The radius of the sphere.
    /// @return Either, 1) the closest valid (>=0) ray/sphere intersection
    ///         point, 2) -1 if there isn't one.
    private float RaySphereIntertsect(Vector3 r0, Vector3 rd, Vector3 s0, float sr)
    {
        float a = Vector3.Dot(rd, rd);
        Vector3 s0_r0 = r0 - s0;
        float b = 2.0f * Vector3.Dot(rd, s0_r0);
        float c = Vector3.Dot(s0_r0, s0_r0) - (sr * sr);
        if (b * b - 4.0 * a * c < 0.0)
        {
            return -1f;
        }

        // This is the smaller root of the quadratic, which is negative when the ray origin lies
        // inside the sphere.
        return (-b - Mathf.Sqrt((b * b) - 4.0f * a * c)) / (2.0f * a);
    }

    private void RecalculateOrbitDistance(Vector3 position)
    {
        m_orbitDistance = (Pivot - position).magnitude;
    }

    void Update()
    {
      
        
        // The button state is latched, so Alt can be pressed after the click and rotation still
        // starts.
        if (Input.GetMouseButtonDown(0))
        {
            isMouseDown = true;
        }

        if (Input.GetMouseButtonUp(0))
        {
            isMouseDown = false;
        }
       
        if (Input.GetKey (KeyCode.LeftAlt)&& isMouseDown)
        {
            RotateAxes();
        }
    }


}
