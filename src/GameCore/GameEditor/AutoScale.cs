using UnityEngine;

/// <summary>
/// 使物体的大小不随镜头的大小变化
/// </summary>
public class AutoScale : MonoBehaviour {

	public Camera camera;
	Vector3 initScale;
	public float baseValue = 5;	//原大小为多少时物体的大小倍率为1
	float scaleValue;
	// Use this for initialization
	void Start () {
		if(camera==null)
		{
			camera = Camera.main;
		}
		initScale = transform.localScale;
	}
	
	// Update is called once per frame
	public void Update () {
		// A zero base would divide by zero below, so the scale is left as is.
		if(baseValue==0)
		{
			return;
		}
		scaleValue = Camera.main.orthographicSize/baseValue;
		// E.g. orthographic size 10 with base 5 gives 2, so an initial scale of 1 becomes 2.
		transform.localScale = new Vector3(
			Mathf.Clamp(scaleValue,(initScale.x),(scaleValue*initScale.x)),
			Mathf.Clamp(scaleValue,(initScale.y),(scaleValue*initScale.y)),
			Mathf.Clamp(scaleValue,(initScale.z),(scaleValue*initScale.z)));
	}
}
