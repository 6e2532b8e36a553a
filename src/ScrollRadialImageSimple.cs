/*
 * Replaces the quad fill with a clockwise radial wipe: range is the share of the square still
 * drawn, built as a triangle fan from the center out to the square's edge.
 */
using UnityEngine;

public class ScrollRadialImageSimple : ScrollImageSimple {
	int lastCount;
	/// <summary>
	/// Edge points clockwise from top center, with the corners at the matching degrees in angles.
	/// </summary>
	Vector3[] points={new Vector3(0f,0.5f,0f),new Vector3(0.5f,0.5f,0f),new Vector3(0.5f,-0.5f,0f)
		,new Vector3(-0.5f,-0.5f,0f),new Vector3(-0.5f,0.5f,0f),new Vector3(0,0.5f,0f)};

	float[] angles={0f,45f,135f,225f,315f,360f};

	Vector2[] uvs={new Vector3(0.5f,1),new Vector3(1,1),new Vector3(1f,0),new Vector3(0,0),new Vector3(0,1f),new Vector3(0.5f,1f)};
	

	
	void Update () {
		if(_lastRange!=range){
			setNewRange();
		}
		_lastRange=range;
	}

	void Start () {
		_lastRange=range;
		MeshFilter mesh=GetComponent<MeshFilter>();
		viewedModel=mesh.mesh;
		changeMesh();
	}

	public override void setNewRange(){

		changeMesh();
	}

	void changeMesh(){
		// angle is the part swept away, in degrees from the top, and count is how many edge points
		// lie beyond it. Example: range 0.75 gives angle 90, count 4 and a first point of (0.5, 0)
		// on the right edge, then points 2 to 5, for four triangles. range 0 gives count 0, so
		// nothing is drawn.
		float angle=(1f-range)*360;
		int count=6;
		foreach(float f in angles){
			if(angle>=f) count--;
		}	

		Vector3 firstPoint=findPointRad(angle);
		Vector3[] vert=new Vector3[count+2];
		vert[0]=new Vector3(0,0,0);
		vert[1]=firstPoint;

		Vector2[] uv=new Vector2[count+2];
		uv[0]=new Vector2(0.5f,0.5f);
		uv[1]=new Vector2(firstPoint.x+0.5f,firstPoint.y+0.5f);
		for(int i=1;i<=count;i++){
			vert[i+1]=points[5-count+i];
			uv[i+1]=uvs[5-count+i];
		}




		int[] tris=new int[count*3];
		for(int i=0;i<count;i++){
			tris[i*3]=0;
			tris[i*3+1]=i+1;
			tris[i*3+2]=i+2;
		}




		// When the vertex count grows the vertices go in first, and when it shrinks the triangles
		// go first, so the mesh never holds indices past its vertex array.
		if((count-lastCount)<=0){
			viewedModel.triangles=tris;
			viewedModel.vertices=vert;
		}else
		{viewedModel.vertices=vert;
			viewedModel.triangles=tris;

		}




		viewedModel.uv=uv;
		_lastRange=range;
		_range=range;
		lastCount=count;
	
	}

	/// <summary>
	/// For an angle strictly between 0 and 360 the loop stops at an i of 1 or more, so i-1 is
	/// valid. The point is interpolated linearly along that edge by the share of the angle span.
	/// </summary>
	Vector3 findPointRad(float angle){
		if(angle>=360||angle<=0) return new Vector3(0,0.5f,0);

		Vector3 minPoint=Vector3.zero;
		Vector3 maxPoint=Vector3.zero;
		float minMaxAngle=0;
		float currentAngle=0;
		for(int i=0;i<6;i++){
			if(angles[i]>=angle){
				minPoint=points[i-1];
				maxPoint=points[i];
				minMaxAngle=angles[i]-angles[i-1];
				currentAngle=angle-angles[i-1];
				break;
			}
		}
	
		float angleCount=currentAngle/minMaxAngle;
		Vector3 point=(maxPoint-minPoint)*angleCount+minPoint;
		return point;


	}
}
