/*
 * Drifts cloud sprites rightward across the inBounds rectangle and wraps each one back to the left
 * edge at a new height. Awake fills the pool up to cloudsCount by cloning samples and gives each
 * cloud a spread-out start position. Each cloud also gets a fixed speed chosen from its height.
 */
using UnityEngine;

public class CloudsAnim : MonoBehaviour 
{
	[Range(4, 25)] public int cloudsCount = 4;
	public Transform[] cloudSamples;

	private Transform[] clouds;
	private Vector3 shadowStartPos = new Vector3(-3.5f, -2.5f, 0.001f);
	private Vector3 shadowEndPos = new Vector3(3.5f, -2.5f, 0.001f);
	[Range(-10, 10)] public float flySpeedMin = 1f;
	[Range(-10, 10)] public float flySpeedMax = 2f;
	private float[] speedBuyHeight;
	public Rect inBounds;

	private Transform trans;

	void Awake()
	{
		trans = transform;

		clouds = new Transform[cloudsCount];
		// The given samples fill the first slots; only the remaining slots get random clones.
		System.Array.Copy(cloudSamples, clouds, cloudSamples.Length);
		for(int i = cloudSamples.Length; i < cloudsCount; i++)
		{
			Transform trans = (Instantiate(cloudSamples[Random.Range(0, 4)].gameObject) as GameObject).transform;
			trans.parent = this.trans;
			clouds[i] = trans;
		}

		speedBuyHeight = new float[cloudsCount];
		for(int i = 0; i < cloudsCount; i++)
		{
			clouds[i].localPosition = new Vector3(GenerateCloudPositionAtIndex(true, i), GenerateCloudPositionAtIndex(false, i), -1f);
			// The factor is the cloud's distance from inBounds.y divided by |height − y|, and Lerp
			// clamps it to 0..1. With y = 0, height = 4 and a cloud at 2, the factor is 0.5,
			// giving speed 1.5 with the default min 1 and max 2.
			speedBuyHeight[i] = Mathf.Lerp(flySpeedMin, flySpeedMax, Mathf.Abs(clouds[i].transform.localPosition.y - inBounds.y) / Mathf.Abs(inBounds.height - inBounds.y));
		}
	}

	void Update()
	{
		for(int i = 0; i < cloudsCount; ++i)
		{
			Transform t = clouds[i];
			Vector3 p = t.localPosition;
			// Past the right edge (x + width), the cloud jumps to inBounds.x with a new height but
			// keeps its original speed.
			if(p.x > inBounds.width + inBounds.x)
			{
				p.x = inBounds.x;
				p.y = GenerateCloudPositionAtIndex(false, i);
			}
			else
			{
				p.x = p.x + Time.deltaTime * speedBuyHeight[i];
			}
			t.localPosition = p;
		}
	}

	/// <summary>
	/// Tries up to 16 random values on one axis, rejecting any within 5 units (x) or 3 units (y) of
	/// clouds with a lower index. If all 16 tries fail, it returns the last one.
	/// </summary>
	private float GenerateCloudPositionAtIndex(bool xOrYAxis, int index)
	{
		float temp = 0f;
		int iteration = 0;
		while(iteration < 16)
		{
			iteration++;
			temp = xOrYAxis ? Random.Range(inBounds.x, inBounds.width + inBounds.x) : Random.Range(inBounds.y, inBounds.height + inBounds.y);
			bool tooClose = false;
			for(int i = 0; i < index; ++i)
			{
				if(Mathf.Abs(temp - (xOrYAxis ? clouds[i].localPosition.x : clouds[i].localPosition.y)) < (xOrYAxis ? 5 : 3))
				{
					tooClose = true;
					break;
				}
			}
			if(!tooClose) return temp;
		}

		return temp;
	}
}
