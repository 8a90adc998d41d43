/*
 * Keeps a gapless row of scenery tiles covering a window that moves with the tracked object. Each
 * LateUpdate, tiles whose right edge fell behind the window start are pooled. The edges of the
 * remaining row are measured, then tiles are added leftward and rightward until the window is
 * covered. GetScenery reuses pooled tiles before creating new ones and picks either a sprite or a
 * blank.
 */
using UnityEngine;
using System.Collections.Generic;

public class SceneryGenerator : MonoBehaviour {

public Transform sceneryPrefab;
public Sprite[] backgroundOptions;
public float layerSize = .5f;
public float sceneryStartOffset;
public float sceneryRange;
private float sceneryStart;
private float sceneryEnd;
public Transform trackObject;
public int sceneryLayer;
public Color sceneryColor;
public float sceneryYTile=.6f;
public float sceneryMaxY;
List<Transform> currentScenery=new List<Transform>();
List<Transform> sceneryPool=new List<Transform>();

private int blankCount;

	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {
	}
	
	void LateUpdate () {
		sceneryStart=trackObject.position.x+sceneryStartOffset;
		sceneryEnd=sceneryStart+sceneryRange;

		// Starting the bounds reversed means an empty row makes the leftward fill begin at the
		// window end and work back to its start.
		float minScenery=sceneryEnd;
		float maxScenery=sceneryStart;

		int count=currentScenery.Count;
		Transform nextScenery=null;

		bool pooling=false;

		for(int i=0;i<count;i++)
		{
			nextScenery=currentScenery[i];

			pooling=false;

			// A tile's width is localScale.x times layerSize; half of it gives each edge.
			if(nextScenery.position.x+(nextScenery.localScale.x*.5f*layerSize)<sceneryStart)
			{
				pooling=true;
			}
			if(!pooling)
			{
				if(minScenery>nextScenery.position.x-(nextScenery.localScale.x*.5f*layerSize))
				{
					minScenery=nextScenery.position.x-(nextScenery.localScale.x*.5f*layerSize);
				}
				if(maxScenery<nextScenery.position.x+(nextScenery.localScale.x*.5f*layerSize))
				{
					maxScenery=nextScenery.position.x+(nextScenery.localScale.x*.5f*layerSize);
				}
			}
			else
			{
				sceneryPool.Add(nextScenery);
				nextScenery.gameObject.SetActive(false);
			}
		}
		for(int i=0;i<sceneryPool.Count;i++)
		{
			if(currentScenery.Contains(sceneryPool[i]))
			{
				currentScenery.Remove(sceneryPool[i]);
			}
		}

		// Carried between tiles; with sceneryMaxY 0, every tile stays at y 0.
		float nextY=0;

		while(minScenery>sceneryStart)
		{
			nextScenery=GetScenery();
			if(sceneryMaxY!=0)
			{
				// Snaps y down to a multiple of sceneryYTile: with a tile of 0.6, a roll of 0.9
				// gives 0.6.
				nextY=sceneryYTile*Mathf.Floor(Random.Range(0,sceneryMaxY)/sceneryYTile);
			}
			nextScenery.localPosition=new Vector3(minScenery-(nextScenery.localScale.x*.5f*layerSize),nextY,0);
			minScenery-=nextScenery.localScale.x*layerSize;
			// When the row started empty, tiles placed leftward still push the right edge out.
			if(nextScenery.position.x+(nextScenery.localScale.x*.5f*layerSize)>maxScenery)
			{
				maxScenery=nextScenery.position.x+(nextScenery.localScale.x*.5f*layerSize);
			}
		}

		while(maxScenery<sceneryEnd)
		{
			nextScenery=GetScenery();
			if(sceneryMaxY!=0)
			{
				nextY=sceneryYTile*Mathf.Floor(Random.Range(0,sceneryMaxY)/sceneryYTile);
			}
			nextScenery.localPosition=new Vector3(maxScenery+(nextScenery.localScale.x*.5f*layerSize),nextY,0);
			maxScenery+=nextScenery.localScale.x*layerSize;
		}
	}

	Transform GetScenery () {
		Transform nextScenery=null;
		if(sceneryPool.Count>0)
		{
			nextScenery=sceneryPool[0];
			sceneryPool.RemoveAt(0);
			nextScenery.gameObject.SetActive(true);
			currentScenery.Add(nextScenery);
		}
		else
		{
			nextScenery = Instantiate(sceneryPrefab) as Transform;
			nextScenery.transform.parent=transform;
			currentScenery.Add(nextScenery);
			// Sorting layer and color are set only on new tiles; pooled ones keep theirs.
			nextScenery.GetComponent<SpriteRenderer>().sortingOrder=sceneryLayer;
			nextScenery.GetComponent<SpriteRenderer>().color=sceneryColor;
		}
		// Rolls of 65 to 127 out of 0 to 127 pick a sprite. A blank never follows a blank, and
		// lanes with sceneryMaxY 0 never get blanks.
		if(Random.Range(0,128)>64 || sceneryMaxY==0 || blankCount>0)
		{
			nextScenery.GetComponent<SpriteRenderer>().sprite=backgroundOptions[Random.Range(0,backgroundOptions.Length)];
			blankCount=0;
		}
		else
		{
			nextScenery.GetComponent<SpriteRenderer>().sprite=null;
			blankCount++;
		}

		return nextScenery;
	}
}
