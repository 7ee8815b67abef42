/*
 * Each frame, in edit mode as well as play mode, draws a debug line from every vertex of the
 * shared mesh along its normal. Points and directions are converted to world space first.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RenderNormalsScript : MonoBehaviour
{
	public float normalLength = 0.2f;

	void Start()
	{
	
	}
	
	void Update()
	{
		MeshFilter mf = GetComponent<MeshFilter>();
		if( mf )
		{
			Mesh m = mf.sharedMesh;
			if( m != null )
			{
				Vector3[] verts = m.vertices;
				Vector3[] norms = m.normals;
				for( int i = 0; i < verts.Length; i++ )
				{
					Vector3 start = transform.TransformPoint( verts[i] );
					// TransformDirection ignores scale, so a unit normal is drawn normalLength
					// long however the object is scaled.
					Vector3 dir = transform.TransformDirection( norms[i] );
					Debug.DrawLine( start, start + (dir * normalLength) );
				}
			}
		}
	}
}
