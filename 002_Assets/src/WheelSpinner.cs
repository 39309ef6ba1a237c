/*
 * Drives a draggable number wheel: eighteen labels, 1 to 9 twice, sit 20° apart, so a half turn
 * brings the same number back to the pointer. Update turns touch or mouse drags into rotation
 * through RollReel and, on release, averages recent drag speed and hands it to DragSpin.
 * SetDestination stores the target number's angle and the good numbers UpdateValues colours.
 * DragSpin either tweens CurRotation to a matching angle and raises OnSpinComplete, or, for a weak
 * flick, springs back and keeps drag mode on.
 */
using UnityEngine;
using Holoville.HOTween;
using System;
using System.Collections.Generic;

public class WheelSpinner : MonoBehaviour
{
    public bool Vertical = true;
    public bool AdjustToScreen = true;
    public tk2dTextMesh NumberPrefab;
    public GameObject SpinDoinker;
    public GameObject WheelContainer;
    public Color GoodColor;
    public Color BadColor;

	public float WheelNumberRotation;

    List<tk2dTextMesh> Numbers;

	public bool DragModeEnabled = false;
    bool dragging = false;
    Vector3 lastWorldTouch;
    float dragDelta = 0f;
    List<float> dragVelocity = new List<float>();

    public System.Action OnSpinComplete;

    // Use this for initialization
    void Start()
    {
        Numbers = new List<tk2dTextMesh>();

        // Label i sits at i*20° on a 630 radius and reads (i % 9) + 1, so labels i and i+9 match
        // and lie 180° apart; UpdateValues relies on that pairing.
        float radius = 630f;
        for (int i = 0; i < 18; i++)
        {
            float angle = i * 20f;
            float angleRad = (angle / 180f) * Mathf.PI;
			tk2dTextMesh newNumber = (tk2dTextMesh)Instantiate(NumberPrefab, Vector3.zero, Quaternion.identity);
			newNumber.transform.parent = transform;
			newNumber.transform.localPosition = new Vector3(Mathf.Cos(angleRad) * radius, Mathf.Sin(angleRad) * radius, -0.1f);
			newNumber.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, angle + WheelNumberRotation));
            newNumber.text = ((i % 9) + 1).ToString();
            newNumber.Commit();
            Numbers.Add(newNumber);
        }

        // Relative yoyo tween looping forever, nudging the hint 50 units along x and back every
        // 0.5 s; it only shows while active.
        Tweener t = HOTween.To(SpinDoinker.transform, 0.5f, new TweenParms().Prop("localPosition", new Vector3(50f, 0, 0), true).Loops(-1));
        t.loopType = LoopType.Yoyo;

        SpinDoinker.SetActive(false);

        // Scales the container x with aspect ratio against 4:3; at 16:9, 1.778 / 1.333 = 1.333
        // gives x ≈ -1088 * 1.333 = -1450.7.
        if (AdjustToScreen) 
        {
            float screenRatio = (float)Screen.width / (float)Screen.height;
            float desiredRatio = 4f / 3f;
            Vector3 desiredPosition = WheelContainer.transform.position;
            desiredPosition.x = -1088f * screenRatio / desiredRatio;
            WheelContainer.transform.position = desiredPosition;
        }
    }

    // Update is called once per frame
    void Update()
    {
		if (DragModeEnabled && SpinVelocity == 0f)
        {
            bool released = false;
            bool pressed = false;

			Vector2 position = Vector2.zero;

            if (Input.touches.Length > 0)
            {
                Touch t = Input.touches[0];
                released = (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
                pressed = (t.phase == TouchPhase.Began);               
                position = t.position;
            }

            if (Input.GetMouseButton(0))
            {
                pressed = Input.GetMouseButtonDown(0);
                position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            }

            released = Input.GetMouseButtonUp(0);

            if (pressed)
            {
                Ray ray = tk2dCamera.Instance.GetComponent<Camera>().ScreenPointToRay(position);
                RaycastHit hit;
                // A press starts a drag only when the ray hits a collider on the Touch layer.
                if (!Physics.Raycast(ray, out hit, Mathf.Infinity)) { return; }
                if (hit.collider.gameObject.layer != (int)LayerNames.Touch) { return; }

                lastWorldTouch = hit.point;

                dragging = true;

                dragDelta = 0;

                // Grabbing the wheel during a spring-back kills the tweens on this spinner so the
                // drag continues from the current angle.
                if (Recovering)
                {
                    Recovering = false;
                    HOTween.Kill(this);
                }
            }
            if (released)
            {
                if (!dragging) { return; }
                dragging = false;
                float velocity = 0;
                foreach (float d in dragVelocity)
                {
                    velocity += d;
                }
                // Averages the stored samples, at most ten, into degrees per second; a near-zero
                // result becomes -301, just past DragSpin's 300 threshold, so a tap still spins.
                if (dragVelocity.Count > 0) { velocity /= dragVelocity.Count; }
                velocity *= -180f;
                if (Math.Abs(velocity) < 5)
                {
                    velocity = -301;
                }

                DragSpin(velocity);

                dragVelocity.Clear();
            }

            if (dragging)
            {
                Ray ray = tk2dCamera.Instance.GetComponent<Camera>().ScreenPointToRay(position);
                RaycastHit hit;
                if (!Physics.Raycast(ray, out hit, Mathf.Infinity)) { return; }

                float deltaWorld;
                if (Vertical)
                {
                    // Movement is a fraction of the collider's size along the drag axis; dragging
                    // its full height gives 1, which RollReel turns into 180°.
                    deltaWorld = -(lastWorldTouch - hit.point).y / GetComponent<Collider>().bounds.size.y;
                    dragVelocity.Add(((lastWorldTouch - hit.point).y / GetComponent<Collider>().bounds.size.y) / Time.deltaTime);
                } else
                {
                    deltaWorld = (lastWorldTouch - hit.point).x / GetComponent<Collider>().bounds.size.x;
                    dragVelocity.Add(-((lastWorldTouch - hit.point).x / GetComponent<Collider>().bounds.size.x) / Time.deltaTime);
                }   

                if (dragVelocity.Count > 10)
                {
                    dragVelocity.RemoveAt(0);
                }

                RollReel(deltaWorld);

                // Casts again after the wheel has turned, so the next frame's delta starts from
                // the point now under the finger.
                ray = tk2dCamera.Instance.GetComponent<Camera>().ScreenPointToRay(position);
                if (!Physics.Raycast(ray, out hit, Mathf.Infinity)) { return; }
                lastWorldTouch = hit.point;
            }
        }
    }

    public void SetDestination(int target, List<int> good)
    {
        // Number n sits at (n-1)*20°, so rotating by -(n-1)*20 brings it to 0°; target 4 gives
        // -60, and adding or taking 180 keeps the same number there.
        Destination = ((target - 1) * -20);
        DestinationNumber = target;

        GoodValues = good;
    }

    public void Reset()
    {
        foreach (tk2dTextMesh number in Numbers)
        {
            number.color = Color.white;
            number.Commit();
        }
    }

    public void UpdateValues()
    {
        for (int i = 0; i < 9; i++)
        {
            Color newColor;
            if (GoodValues.Contains(i + 1))
            {
                newColor = GoodColor;
            } else
            {
                newColor = BadColor;
            }

            Numbers[i].color = newColor;
            Numbers[i].Commit();
            Numbers[i + 9].color = newColor;
            Numbers[i + 9].Commit();
        }
    }

    private int DestinationNumber;
    private List<int> GoodValues;
    private float SpinEndDecel;
    private float SpinVelocity;
    private float Destination;
    private bool Recovering = false;
    private float lastRotation;

    float curRotation;
    /// <summary>
    /// Setter writes the transform's z rotation; HOTween drives this property by name.
    /// </summary>
    public float CurRotation {
        get { return curRotation; }
        set {
            curRotation = value;
            transform.localRotation = Quaternion.Euler(new Vector3(0, 0, value));
        }
    }

    /// <summary>
    /// In rotations
    /// </summary>
    /// <param name="amount"></param>
    public void RollReel(float amount)
    {
        CurRotation += amount * 180f;
    }

	public void DragSpin(float velocity)
	{
		float currentRotation = CurRotation;
		float sinceLastVal;
		
		// The destination is first shifted in 180° steps to the first matching angle at or past
		// the current rotation in the spin's direction, and speed is capped at ±450.
		if (velocity > 0)
		{
			while (Destination < currentRotation) 
			{
				Destination += 180f;
			}
			sinceLastVal = Destination - CurRotation;

            if (velocity > 450)
            {
                velocity = 450;
            }
		} else
		{
			while (Destination > currentRotation) 
			{
				Destination -= 180f;
			}
			sinceLastVal = Destination - currentRotation;

            if (velocity < -450)
            {
                velocity = -450;
            }
		}
		
		// Each 90 of speed adds a half turn: 450 adds 5 * 180 = 900°, and -301 floors to -4 and
		// takes 720° away.
		Destination = Mathf.Floor(velocity / 90f) * 180f + Destination;
		
        DragModeEnabled = false;
		
        // Faster flicks spin for |velocity| / 90 seconds (450 gives 5 s) with ease-out;
        // lastRotation keeps the landing angle as the spring-back target for a later weak flick.
        if (Mathf.Abs(velocity) > 300f)
        {
            SpinDoinker.SetActive(false);
            lastRotation = Destination;

			float spinTime = Mathf.Abs(velocity / 90f);

			AudioSource loop = SlotsAudioManager.Instance.Loop("StoneSpin", SlotLoader.LatestMachine, 2, 0f, spinTime);

	        UpdateValues();

	        if (loop != null && !UserManager.Instance.User.MuteSound)
	        {
				// The loop sound fades out over the spin's final 2 s.
				HOTween.To(loop, 2f, new TweenParms().Prop("volume", 0f).Ease(EaseType.EaseOutCubic).Delay(spinTime - 2f));
	        }
			HOTween.To(this, spinTime, new TweenParms().Prop("CurRotation", Destination).Ease(EaseType.EaseOutCubic).OnComplete(() => 
				{
					if (OnSpinComplete != null)
					{
						OnSpinComplete();
					}
				}));
        }
        else
        {
            // A weak flick springs back to the last landing angle over 3 s and leaves drag mode
            // on; Recovering lets a new press cancel it.
            Recovering = true;
            DragModeEnabled = true;
            HOTween.To(this, 3f, new TweenParms().Prop("CurRotation", lastRotation).Ease(EaseType.EaseOutElastic).OnComplete(() =>
            {
                Recovering = false;
            }));
        }
    }
}
