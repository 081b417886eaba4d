using UnityEngine;

#if !MOBILE_BUILD
namespace Platform
{
	public class MobileAnalogic : MonoBehaviour
	{
		public TouchJoystickInput touchInput;
		public string analogicLayer;
		public Transform analogicStick;
		public float magnitude;
		public float deadZoneX;
		public float deadZoney;
		Camera m_cam;
		float m_camZ;
		float m_stickZ;
		bool m_isDragging;

		int m_layers;
		int m_lastFingerID;
		float XAxis;
		float prevXAxis;
		float YAxis;
		float prevYAxis;

		bool b_testLeftAnalogic = true;
		bool b_testRightAnalogic = true;
		bool b_testUpAnalogic = true;
		bool b_testDownAnalogic = true;

		public void CancelDrag()
		{
			m_isDragging = false;
		}

		void Start()
		{
			m_lastFingerID = -1;
			m_isDragging = false;

			m_layers = (1 << 2); // default UI layer
			m_layers |= (1 << (LayerMask.NameToLayer(analogicLayer)));

			m_stickZ = analogicStick.transform.position.z;
		}

		public void Update()
		{
			if( m_cam == null )
			{
				m_cam = Camera.main;
				if( m_cam != null )
				{
					m_camZ = m_cam.transform.position.z;
				}
				else
				{
					return;
				}
			}

			if (!m_isDragging)
			{
				analogicStick.localPosition = Vector3.zero;
			}
			if (Input.touchCount > 0)
			{
				Touch t = new Touch();
				if (m_lastFingerID != -1)
				{
					bool found = false;
					for (int i = 0; i < Input.touches.Length; i++)
					{
						if (Input.touches[i].fingerId == m_lastFingerID)
						{
							t = Input.touches[i];
							found = true;
							break;
						}
					}
					if (!found)
					{
						m_lastFingerID = -1;
					}
					else if (t.phase == TouchPhase.Began || t.phase == TouchPhase.Moved || t.phase == TouchPhase.Stationary)
					{
						Vector3 pos = new Vector3(t.position.x, t.position.y);
						RaycastHit hit;
						Ray ray = m_cam.ScreenPointToRay(pos);
						if (Physics.Raycast(ray, out hit, 1000f, m_layers))
						{
							Vector3 point = m_cam.ScreenToWorldPoint(pos);
							analogicStick.transform.position = new Vector3(point.x, point.y, m_stickZ);
							m_isDragging = true;
							m_lastFingerID = t.fingerId;
						}
					} 
					else
					{
						m_isDragging = false;
						m_lastFingerID = -1;
					}
				} 
				else
				{
					for (int i = 0; i < Input.touchCount; i++)
					{
						t = Input.touches[i];
						if (t.phase == TouchPhase.Began)
						{
							Vector3 pos = new Vector3(t.position.x, t.position.y);
							RaycastHit hit;
							Ray ray = m_cam.ScreenPointToRay(pos);
							if (Physics.Raycast(ray, out hit, 1000f, m_layers))
							{
								Vector3 point = m_cam.ScreenToWorldPoint(pos);
								analogicStick.transform.position = new Vector3(point.x, point.y, m_stickZ);
								m_isDragging = true;
								m_lastFingerID = t.fingerId;
								break;
							}
						}
					}
				}
			} 
			else
			{
				m_isDragging = false;
			}

			GenerateInputEvents();
		}

		void GenerateInputEvents()
		{
			Vector3 pos = analogicStick.localPosition;
			if (pos.magnitude == 0)
				pos = Vector3.zero;

			if (pos.magnitude > magnitude)
			{
				float difference = magnitude / pos.magnitude;
				pos *= difference;
			}

			analogicStick.localPosition = pos;

			if (pos.x > deadZoneX)
				XAxis = 1;
			else if (pos.x < -deadZoneX)
				XAxis = -1;
			else
				XAxis = 0;

			if (pos.y > deadZoney)
				YAxis = 1;
			else if (pos.y < -deadZoney)
				YAxis = -1;
			else
				YAxis = 0;

			if (prevXAxis < 0 && XAxis >= 0)
				touchInput.OnBtnLeftReleased();
			if (prevXAxis > 0 && XAxis <= 0)
				touchInput.OnBtnRightReleased();

			if (prevYAxis < 0 && YAxis >= 0)
				touchInput.OnBtnDownReleased();
			if (prevYAxis > 0 && YAxis <= 0)
				touchInput.OnBtnUpReleased();

			if (prevXAxis >= 0 && XAxis < 0)
				touchInput.OnBtnLeftPressed();
			if (prevXAxis <= 0 && XAxis > 0)
				touchInput.OnBtnRightPressed();

			if (prevYAxis >= 0 && YAxis < 0)
				touchInput.OnBtnDownPressed();
			if (prevYAxis <= 0 && YAxis > 0)
				touchInput.OnBtnUpPressed();

			prevXAxis = XAxis;
			prevYAxis = YAxis;

		}

	}
}
#endif //MOBILE_BUILD
