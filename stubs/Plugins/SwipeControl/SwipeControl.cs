// Stand-in for the SwipeControl script (swipe between parts with inertia): holds its settings and value; with no touch input, smoothValue reaches currentValue at once.
using UnityEngine;

public class SwipeControl : MonoBehaviour
{
	public bool controlEnabled = true;
	public bool skipAutoSetup;
	public int startValue;
	public int currentValue;
	public int maxValue;
	public float smoothValue;
	public float partWidth;
	public float inertia = 1f;
	public float moveCorrection = 1f;
	public float dragThreshold = 25f;
	public Matrix4x4 matrix;

	Rect mouseRect;
	Rect leftEdgeRect;
	Rect rightEdgeRect;

	void Start()
	{
		if (!skipAutoSetup) {
			Setup();
		}
	}

	public void Setup()
	{
		currentValue = startValue;
		smoothValue = currentValue;
	}

	public void SetMouseRect(Rect rect)
	{
		mouseRect = rect;
	}

	public void SetEdgeRects(Rect left, Rect right)
	{
		leftEdgeRect = left;
		rightEdgeRect = right;
	}

	void Update()
	{
		smoothValue = currentValue;
	}
}
