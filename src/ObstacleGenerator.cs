/*
 * Keeps obstacles ahead of the tracked object and scores them as it passes. Each LateUpdate,
 * obstacles far behind go to a pool. Any obstacle passing the tracked x adds one to the shared
 * score, once. New or pooled obstacles are then placed at maxCoverage, which advances by a random
 * gap until it is leadingOffset ahead.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObstacleGenerator : MonoBehaviour {

public Transform[] obstaclePrefabs;
public float firstObstacle;
public float leadingOffset;
public float retainRange;
private float maxCoverage;
public float obstacleGapMin = .5f;
public float obstacleGapMax = 1.5f;
public Transform trackObject;
List<Transform> currentObstacles=new List<Transform>();
List<Transform> obstaclePool=new List<Transform>();
public bool attractMode;

public List<Transform> GetObstacles () {
	return currentObstacles;
}

	// Update is called once per frame
	void LateUpdate () {

		float trackPosition=trackObject.position.x+leadingOffset;

		int count=currentObstacles.Count;
		Transform nextObstacle=null;

		for(int i=0;i<count;i++)
		{
			nextObstacle=currentObstacles[i];

			// An obstacle is recycled once its right edge is more than retainRange behind the
			// look-ahead point.
			if(nextObstacle.position.x+(nextObstacle.localScale.x*.5f)<trackPosition-retainRange)
			{
				obstaclePool.Add(nextObstacle);
				nextObstacle.gameObject.SetActive(false);
			}
			// The Scored tag marks an obstacle as counted; reuse resets it to Untagged.
			if(nextObstacle.position.x<trackObject.position.x && !nextObstacle.CompareTag("Scored") && !attractMode)
			{
				nextObstacle.tag="Scored";
				audio.Play();
				if(!PlayerScript.die)
				{
					PlayerScript.score+=1;
				}
			}
		}
		// Removal waits until after the loop so the indices above stay valid.
		for(int i=0;i<obstaclePool.Count;i++)
		{
			if(currentObstacles.Contains(obstaclePool[i]))
			{
				currentObstacles.Remove(obstaclePool[i]);
			}
		}

		while(maxCoverage<trackPosition)
		{
			if(maxCoverage<firstObstacle)
			{
				// The first pass only jumps maxCoverage to firstObstacle plus up to one maximum
				// gap; nothing is placed yet.
				maxCoverage=firstObstacle+Random.Range(0,obstacleGapMax);
			}
			else
			{
				if(obstaclePool.Count>0)
				{
					nextObstacle=obstaclePool[0];
					obstaclePool.RemoveAt(0);
					nextObstacle.gameObject.SetActive(true);
					nextObstacle.tag="Untagged";
					currentObstacles.Add(nextObstacle);
				}
				else
				{
					nextObstacle = Instantiate(obstaclePrefabs[Random.Range(0,obstaclePrefabs.Length)]) as Transform;
					nextObstacle.transform.parent=transform;
					currentObstacles.Add(nextObstacle);
				}
				nextObstacle.localPosition=new Vector3(maxCoverage,0,0);
				maxCoverage+=Random.Range(obstacleGapMin,obstacleGapMax);
			}
		}
	}
}
