/*
 * Holds the result of tracing one aim: the polyline of hit points, the balls and cells it reached,
 * and the aim dots derived from it. AnalyzeData must run after those fields are filled. It sets
 * DidHitBall and spaces dots 0.4 units apart along the polyline, capped at four dots past the
 * first bounce unless super aim is on.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BubbleShooter
{
	public class ShootBallData 
	{
		public bool DidHitBall;
		public Vector3 BallHitPosition;
		public List <BallBaseLogic> BallsHitted = new List<BallBaseLogic>();
		public List<Vector3> HitPoints = new List<Vector3>();
		
		public List <Vector3> PathPoints = new List<Vector3>();	

		public Tile TopCell;
		public Tile closestCell;
		
		public void AnalyzeData()
		{
			// Counts as a hit when any ball was hit or a top cell was reached.
			DidHitBall = BallsHitted.Count > 0 || TopCell != null;
			PathPoints = CreatePathPoints();
		}
	
		/// <summary>
		///creates points for path based on the hitpoints
		/// </summary>
		private List<Vector3> CreatePathPoints()
		{			
			List<Vector3> points = new List<Vector3>();
			float ballPath = 0.4f;
			float totalLength = 0;
			// Path distance at which the last dot was placed, carried across segments.
			float missingPathFromPreviousDistance = 0;
			int pathCount = 0;
			
			//for each of the path part (line in hitpoints)
			for(int i = 0; i < HitPoints.Count - 1 ; i++)
			{
				float length = Vector3.Distance(HitPoints[i], HitPoints[i+1]);
				float preLength = totalLength;
				totalLength += length;
				// change moves the segment start back by the distance left over from earlier
				// segments, so the 0.4 spacing continues across bends. Example with two 1-unit
				// segments: the first gets dots at 0.4 and 0.8. On the second, change = 1.0 − 0.8
				// = 0.2, so its first dot lands 0.2 past the bend, 0.4 after the previous dot.
				float change = preLength - missingPathFromPreviousDistance;
				int iter = 1;
				//while we still need to pass a full point on the line
				while(totalLength - missingPathFromPreviousDistance> ballPath)
				{										
					Vector3 direction = (HitPoints[i+1] - HitPoints[i]);
					Vector3 newPoint = HitPoints[i] + direction.normalized * -change + direction * (ballPath * iter / length);
									    											
					missingPathFromPreviousDistance += ballPath;
					iter++;					
					points.Add(newPoint);											

					// Only dots after the first segment are counted; without super aim the path
					// stops at the fourth such dot.
					if(i >= 1)										
						pathCount++;
					
					if(!PlayerHandler.instance.IsSuperAim && i >= 1 && pathCount >= 4)															
						return points;				
				}
			}

			return points;
		}

	}
}
