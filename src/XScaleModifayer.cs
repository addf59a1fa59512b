/*
 * Uniformly rescales the object so its bounds width becomes XMaxSize percent of Screen.width, e.g.
 * 10 on an 800-pixel screen gives 80; scaleDownOnly skips objects already narrower. Runs in Awake
 * and, unless calulateStartOnly is set, every FixedUpdate.
 */
using UnityEngine;

public class XScaleModifayer : MonoBehaviour
{
	public bool scaleDownOnly = false;
	public bool calulateStartOnly = false;
	public float XMaxSize = 10;  //in Screen percentage
	
	void Awake()
	{
		Calculate();
	}
	
	void FixedUpdate()
	{
		if(calulateStartOnly == false) 
			Calculate();
	}
	
	public void Calculate()
	{
		Rect size = PreviewScreenUtil.getObjectBounds(gameObject);
		
		float MaxWidth = Screen.width/100f*XMaxSize;
		if(size.width < MaxWidth && scaleDownOnly == true)
			return;
		
		float relationMaxWidthToCurrentWidth = MaxWidth/size.width;
		transform.localScale = transform.localScale * relationMaxWidthToCurrentWidth;
	}
}
