/*
 * Reshapes this object's mesh into a quad that covers the fraction range of the unit square from
 * one side, with matching UVs so the texture is cropped rather than squashed. Update compares
 * range with the last seen value and rebuilds only on a change. Subclasses can override
 * setNewRange.
 */
using UnityEngine;

public class ScrollImageSimple : MonoBehaviour {
	public float range;
	protected float _range;
	protected Mesh viewedModel;
	protected float _lastRange;
	public enum fillType{left, right, up, down};
	public fillType FillType;

	void Update () {
		if(_lastRange!=range){
			setNewRange();
		}
		_lastRange=range;
	}

	void Start () {
		_lastRange=range;
		// MeshFilter.mesh gives this object its own mesh instance, so the rebuild does not touch
		// the shared asset.
		MeshFilter mesh=GetComponent<MeshFilter>();
		viewedModel=mesh.mesh;
		changeMesh();
	}

	public virtual void  setNewRange(){
		changeMesh();
	}

	/// <summary>
	/// range is read as 0 to 1: 0 leaves a zero-width quad and 1 fills the square from -0.5 to 0.5.
	/// Example, left fill with range 0.3: x runs from -0.5 to -0.2 and u from 0 to 0.3.
	/// </summary>
	void changeMesh(){
		Vector3[] vert=new Vector3[4];
		Vector2[] uv=new Vector2[4];
        switch (FillType)
        {
            case fillType.left:
                vert[0] = new Vector3(-0.5f, -0.5f, 0f);
                vert[1] = new Vector3(range - 0.5f, -0.5f, 0f);
                vert[2] = new Vector3(range - 0.5f, 0.5f, 0f);
                vert[3] = new Vector3(-0.5f, 0.5f, 0f);
                uv[0] = new Vector2(0f, 0f);
                uv[1] = new Vector2(range, 0f);
                uv[2] = new Vector2(range, 1f);
                uv[3] = new Vector2(0f, 1f);
                break;
            case fillType.right:
                // Here the inner edge gets u = range and the right edge gets u = 0.
                vert[0] = new Vector3(0.5f - range, -0.5f, 0f);
                vert[1] = new Vector3(0.5f, -0.5f, 0f);
                vert[2] = new Vector3(0.5f, 0.5f, 0f);
                vert[3] = new Vector3(0.5f - range, 0.5f, 0f);
                uv[0] = new Vector2(range, 0f);
                uv[1] = new Vector2(0f, 0f);
                uv[2] = new Vector2(0f, 1f);
                uv[3] = new Vector2(range, 1f);
                break;
            case fillType.up:
                vert[0] = new Vector3(-0.5f, -0.5f, 0f);
                vert[1] = new Vector3(0.5f, -0.5f, 0f);
                vert[2] = new Vector3(0.5f, -0.5f + range, 0f);
                vert[3] = new Vector3(-0.5f, -0.5f + range, 0f);
                uv[0] = new Vector2(0f, 0f);
                uv[1] = new Vector2(1f, 0f);
                uv[2] = new Vector2(1f, range);
                uv[3] = new Vector2(0f, range);
                break;
            case fillType.down:
                // Here the lower edge gets v = range and the top edge gets v = 0.
                vert[0] = new Vector3(-0.5f, 0.5f - range, 0f);
                vert[1] = new Vector3(0.5f, 0.5f - range, 0f);
                vert[2] = new Vector3(0.5f, 0.5f, 0f);
                vert[3] = new Vector3(-0.5f, 0.5f, 0f);
                uv[0] = new Vector2(0f, range);
                uv[1] = new Vector2(1f, range);
                uv[2] = new Vector2(1f, 0f);
                uv[3] = new Vector2(0f, 0f);
                break;
        }
		// Two triangles, 0-2-1 and 2-0-3, split the quad along its 0-2 diagonal for every fill
		// type.
		int[] tri={0,2,1,2,0,3};
		viewedModel.triangles=tri;
		
		viewedModel.vertices=vert;
		viewedModel.uv=uv;
		_lastRange=range;
		_range=range;
	}
	

}
