/*
 * Keeps a flat textured quad, or a grid of quads, in step with a Unity mesh, both in the editor
 * and in play. Positions, UVs and colors live in the Vertices, UVs and VertexColors arrays.
 * SetMeshData rebuilds the whole mesh from them, while UpdateVertices pushes only positions and
 * UVs and then raises OnVerticesUpdate. The MeshAnimation and UVAnimation flags choose one of
 * three layouts: a plain 4-vertex quad, a 16-vertex scrolling layout, or a grid driven by child
 * VertexAnchor objects. ResetVertices, SetMeshTriangles and LateUpdate all branch on these flags.
 * Awake must have set myTransform before the position, depth, click and gizmo code can run.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class Sprite : MonoBehaviour
{
	/// <summary>
	/// SetMeshColors copies this into every vertex color. UpdateColor compares it with
	/// OldSpriteColor so the mesh colors are rewritten only after a change.
	/// </summary>
	public Color SpriteColor = new Color(1f, 1f, 1f, 1f);

	/// <summary>
	/// When FullTexture is set, UVs go to the mesh unchanged and the sprite gets its own material.
	/// Otherwise SetMeshUV maps them into the atlas rectangle of spriteTexture. With neither set,
	/// the sprite is an area with no mesh (IsArea).
	/// </summary>
	public Texture FullTexture;
	public PackedTexture spriteTexture;

	public bool IgnoreOnUpdate;

	public bool KeepPivotPosition;
	public bool KeepSize;

	public string PSDSourceLayer;

	/// <summary>
	/// Grid columns for mesh animation, clamped to 1..10 by CreateMeshAnimation. The grid has
	/// (XQuads+1)*(YQuads+1) vertices.
	/// </summary>
	[HideInInspector]
	public int XQuads = 1;

	[HideInInspector]
	public int YQuads = 1;

	/// <summary>
	/// CreateMeshAnimation, CreateUVAnimation and ClearMeshAnimation set these flags, and none of
	/// them leaves both true.
	/// </summary>
	[HideInInspector]
	public bool MeshAnimation;
	[HideInInspector]
	public bool UVAnimation;

	/// <summary>
	/// Scroll amounts for UV animation, passed through Utils.ClampUV. LateUpdate rebuilds the
	/// layout when either one differs from its old copy.
	/// </summary>
	public float U_Offset;
	public float V_Offset;

	[HideInInspector]
	public float oldU_Offset;
	[HideInInspector]
	public float oldV_Offset;

	/// <summary>
	/// While this is false, SetMeshUV pulls UVs that lie exactly on 0 or 1 inward by the atlas
	/// pixel corrections.
	/// </summary>
	public bool DisablePixelAtlasCorrection;
	public int InteractionPriority = 0;

	/// <summary>
	/// Starts as the default all-zero color, so the first UpdateColor with a white SpriteColor sees
	/// a change and writes the colors.
	/// </summary>
	protected Color OldSpriteColor;

	//if sprite should be aware of clicks on itself or should it ignore them
	public bool IsClickable;

	public bool BlocksClicks;

	//if false - point vs area test will be performed, if true - well, point vs quad test
	// example of rectangular sprite is button or link, example of non-rectangular sprite is mesh sprite in cursor sprite shape
	public bool AllowNonRectangular;

	//if sprite nonrectangular then hide, but allow vertices editing
	public bool AllowVerticesEditing;

	#region simple mesh vars

	/// <summary>
	/// Local-space corners. For the plain quad they are, in order, pivot, pivot+(Width,0),
	/// pivot+(Width,-Height) and pivot+(0,-Height), so the pivot is the top-left corner and y grows
	/// upward.
	/// </summary>
	[HideInInspector]
	public Vector3[] Vertices = { Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero };

	public Vector2[] UVs = {	new Vector2(0, 1),
								new Vector2(1, 1),
								new Vector2(1, 0),
								new Vector2(0, 0) };

	[HideInInspector]
	public Color[] VertexColors = {	new Color(1, 1, 1, 1),
									new Color(1, 1, 1, 1),
									new Color(1, 1, 1, 1),
									new Color(1, 1, 1, 1) };

	#endregion

	#region advanced mesh animation

	/// <summary>
	/// One anchor for each grid vertex, at the same index as in Vertices and UVs. LateUpdate copies
	/// their LocalPosition and UV back into the mesh.
	/// </summary>
	[HideInInspector]
	public VertexAnchor[] MeshAnchors;

	#endregion

	/// <summary>
	/// OnEnable sets this, and Update retries registration each frame until
	/// SpriteManager.RegisterSprite returns true.
	/// </summary>
	protected bool RegisterMe;

	/// <summary>
	/// In LateUpdate, a z that drifts more than 0.01 from OriginalDepth (taken in Awake) is snapped
	/// back. For example, with OriginalDepth 5, z 5.005 is kept and z 5.5 becomes 5.
	/// </summary>
	public bool KeepDepthInGame;

	protected float OriginalDepth;

	public delegate void SpriteCallback(Sprite sprite);
	/// <summary>
	/// Raised at the end of every UpdateVertices call, even when there is no mesh filter.
	/// </summary>
	public event SpriteCallback OnVerticesUpdate;

	#region frequently needed variables

	/// <summary>
	/// Size used by every layout. Awake skips all setup while either value is zero.
	/// </summary>
	public float Width = 50;
	public float Height = 50;

	/// <summary>
	/// Filled on the first FullName read and never recomputed afterwards.
	/// </summary>
	protected string _fullName;

	protected MeshFilter meshFilter;
	[HideInInspector]
	public MeshRenderer meshRenderer;
	[HideInInspector]
	public Transform myTransform;

	public bool InvisibleForScreenRectangle;

	#endregion

	/// <summary>
	/// Top-left corner of the plain quad, and origin of the grid and UV layouts, in local space.
	/// </summary>
	[SerializeField][HideInInspector]
	protected Vector2 _pivot;

	[HideInInspector]
	public Vector2 Pivot
	{
		get
		{
			return _pivot;
		}
		set
		{
			// Moving the pivot shifts every vertex by the same difference, so the shape travels
			// with it. For example, going from (0,0) to (10,-5) adds (10,-5) to each vertex.
			// Anchors are synced so that LateUpdate does not copy the old grid back.
			var dif = value - _pivot;
			for ( int i = 0; i < Vertices.Length; i++ ) {
				Vertices[i].x += dif.x;
				Vertices[i].y += dif.y;
			}
			if ( MeshAnimation ) {
				SetAnchorsFromVertices();
			}
			_pivot = value;
			UpdateVertices();
		}
	}

	public Vector3 GlobalPivot
	{
		get
		{
			return myTransform.position;
		}
		set
		{
			// This keeps the world-space geometry still while the transform moves. With no
			// rotation or scale, going from position (100,0) to (120,0) gives centerDif (-20,0):
			// the pivot shifts -20 locally, the transform moves +20, and the vertices stay put.
			Vector3 centerDif = myTransform.position - value;
			Vector3 globalVertex = myTransform.TransformPoint(_pivot.x, _pivot.y, 0);
			globalVertex += centerDif;
			var localVertex = myTransform.InverseTransformPoint(globalVertex);
			Pivot = new Vector2(localVertex.x, localVertex.y);
			myTransform.position = value;
			// Children move by the opposite offset after the parent has moved, so their world
			// positions end where they started.
			foreach ( var t in myTransform ) {
				var child = t as Transform;
				child.position += centerDif;
			}
		}
	}

	public bool IsArea
	{
		get
		{
			return spriteTexture == null && FullTexture == null;
		}
	}

	/// <summary>
	/// Reuses an existing AlphaFader. Init is called only on one created here.
	/// </summary>
	public AlphaFader GetFader()
	{
		var alphaFade = GetComponent<AlphaFader>();
		if ( alphaFade == null ) {
			alphaFade = gameObject.AddComponent<AlphaFader>();
			alphaFade.Init();
		}

		return alphaFade;
	}

	public void RecenterPivot()
	{
		// Moves the transform to the vertex average without moving the drawn geometry.
		GlobalPivot = Center;
	}

	//global in game center
	public Vector3 Center
	{
		get
		{
			// Plain average of all vertices, with z dropped. For the quad with pivot (0,0) and
			// size 50×50, this is local (25,-25) before the transform is applied.
			Vector3 center = Vector3.zero;
			for ( int i = 0; i < Vertices.Length; i++ )
				center += Vertices[i];
			center *= 1 / (float)Vertices.Length;
			return myTransform.TransformPoint(new Vector3(center.x, center.y, 0));
		}
	}

	/// <summary>
	/// World-space z of the transform, not of the vertices.
	/// </summary>
	public float Depth
	{
		get
		{
			return myTransform.position.z;
		}
		set
		{
			var pos = myTransform.position;
			pos.z = value;
			myTransform.position = pos;
		}
	}

	public bool Hidden
	{
		get
		{
			return !gameObject.activeSelf;
		}
		set
		{
			gameObject.SetActive(!value);
		}
	}

	public string FullName
	{
		get
		{
			if ( _fullName == null ) {
				_fullName = Utils.GetFullName(transform);
			}
			return _fullName;
		}
	}

	/// <summary>
	/// Row-major index with rows of XQuads+1 vertices. With XQuads = 2, (x=1, y=1) gives 1*3+1 = 4.
	/// </summary>
	protected int GetVertexIndex(int x, int y)
	{
		int index = y * (XQuads + 1) + x;
		return index;
	}

	/// <summary>
	/// The three copy helpers loop over MeshAnchors.Length and rely on CreateMeshAnimation sizing
	/// Vertices, UVs and MeshAnchors alike.
	/// </summary>
	protected void SetVerticesFromAnchors()
	{
		for ( int i = 0; i < MeshAnchors.Length; i++ ) {
			Vertices[i] = MeshAnchors[i].LocalPosition;
		}
	}

	protected void SetUVSFromAnchors()
	{
		for ( int i = 0; i < MeshAnchors.Length; i++ ) {
			UVs[i] = MeshAnchors[i].UV;
		}
	}

	protected void SetAnchorsFromVertices()
	{
		for ( int i = 0; i < MeshAnchors.Length; i++ ) {
			MeshAnchors[i].LocalPosition = Vertices[i];
		}
	}

	#region static methods
	/// <summary>
	/// Zero sizes are rejected because Awake would skip all setup. The Awake that runs during
	/// AddComponent sees default fields, so Awake is called again once the texture and size are
	/// assigned. ResetVertices then builds the layout from the zero pivot.
	/// </summary>
	public static Sprite CreateFromPackedTexture(PackedTexture tex, Vector3 pos, float width, float height)
	{
		if ( width == 0 || height == 0 ) {
			throw new Exception("Sprite size can't be zero");
		}
		string name = tex != null ? tex.name : "Empty sprite";
		GameObject go = new GameObject(name);
		go.transform.position = pos;
		var sprite = go.AddComponent<Sprite>();
		sprite.spriteTexture = tex;
		sprite.Width = width;
		sprite.Height = height;
		sprite.Awake();

		sprite.ResetVertices();

		return sprite;
	}

	public static Sprite CreateFromTexture(Texture tex, Vector3 pos, float width = 0, float height = 0)
	{
		// A zero size falls back to the texture's pixel size, so a 256×128 texture gives a 256×128
		// quad.
		if ( width == 0 ) {
			width = tex.width;
		}
		if ( height == 0 ) {
			height = tex.height;
		}

		string name = tex != null ? tex.name : "Empty sprite";
		GameObject go = new GameObject(name);
		go.transform.position = pos;
		var sprite = go.AddComponent<Sprite>();
		sprite.FullTexture = tex;
		sprite.Width = width;
		sprite.Height = height;
		sprite.Awake();

		sprite.ResetVertices();

		return sprite;
	}
	#endregion

	/// <summary>
	/// Only positions and UVs are written. Triangles and colors are left alone, so a change in
	/// vertex count has to go through SetMeshData. When the mesh is missing, a full rebuild is done
	/// instead.
	/// </summary>
	public void UpdateVertices()
	{
		if ( meshFilter != null ) {
			if ( meshFilter.sharedMesh == null ) {
				SetMeshData();
				Debug.LogWarning("Shared mesh null!");
			} else {
				meshFilter.sharedMesh.vertices = Vertices;
				SetMeshUV(meshFilter.sharedMesh);
				meshFilter.sharedMesh.RecalculateNormals();
				meshFilter.sharedMesh.RecalculateBounds();
			}
		}
		if ( OnVerticesUpdate != null ) {
			OnVerticesUpdate(this);
		}
	}

	/// <summary>
	/// Rebuilds the current layout from _pivot, Width and Height. Grid and UV layouts are recreated
	/// through their Create methods.
	/// </summary>
	public void ResetVertices(bool allData = false)
	{
		if ( MeshAnimation ) {
			CreateMeshAnimation(XQuads, YQuads);
		} else
			if ( UVAnimation ) {
				CreateUVAnimation();
			} else {
				Vertices = new Vector3 [] {
													new Vector3(_pivot.x, _pivot.y),
													new Vector3(_pivot.x + Width, _pivot.y),
													new Vector3(_pivot.x + Width, _pivot.y - Height),
													new Vector3(_pivot.x, _pivot.y - Height) };
				UpdateVertices();
			}
	}

	/// <summary>
	/// Returns to the plain quad with full-texture UVs and zeroed offsets. SetMeshData is needed
	/// because the vertex count changes.
	/// </summary>
	public void ClearMeshAnimation()
	{
		CleanMeshAnchors();
		MeshAnimation = false;
		UVAnimation = false;
		U_Offset = V_Offset = 0;
		Vertices = new Vector3 [] {
											new Vector3(_pivot.x, _pivot.y),
											new Vector3(_pivot.x + Width, _pivot.y),
											new Vector3(_pivot.x + Width, _pivot.y - Height),
											new Vector3(_pivot.x, _pivot.y - Height) };
		UVs = new Vector2 [] {
									new Vector2(0, 1),
									new Vector2(1, 1),
									new Vector2(1, 0),
									new Vector2(0, 0) };

		SetMeshData();
	}

	public void CreateUVAnimation()
	{
		if ( MeshAnimation ) {
			CleanMeshAnchors();
		}
		MeshAnimation = false;
		UVAnimation = true;

		// Sixteen separate vertices make four quads of four corners each. The arrays must exist
		// before UpdateUVAnimation fills them, and SetMeshData follows because the count changed.
		Vertices = new Vector3[16];
		UVs = new Vector2[16];

		IsClickable = false;

		UpdateUVAnimation();

		SetMeshData();
	}

	protected void UpdateUVAnimation()
	{
		// Splits the sprite at u_vertB and v_vertB into a 2×2 set of quads whose UVs wrap the
		// texture. With a clamped U of 0.25, the left quad is 0.75·Width wide and shows u 0.25..1,
		// and the right quad shows u 0..0.25. With a zero offset, the split falls at half width
		// and the UVs run 0..0.5 and 0.5..1, so the texture is shown unscrolled.
		float xMousePos = Utils.ClampUV(U_Offset);
		float xMouseBlank, xLeftKeepVertsUV, u_vertA, u_vertB;

		if ( xMousePos == 0 ) {
			xMouseBlank = 0.5f;
			xLeftKeepVertsUV = xMouseBlank;
			u_vertA = 1;
			u_vertB = 0.5f * Width;
		} else {
			xMouseBlank = 1;
			xLeftKeepVertsUV = 0;
			u_vertA = xMousePos;
			u_vertB = (1 - xMousePos) * Width;
		}

		float v_vertB;
		//mouse pos and uv offset
		float yMousePos = Utils.ClampUV(V_Offset);
		float yMouseBlank, yTopKeepVertsUV, yBottomKeepVertsUV;
		if ( yMousePos == 0 ) {
			yMousePos = 1;
			yMouseBlank = 0.5f;
			yTopKeepVertsUV = yMouseBlank;
			yBottomKeepVertsUV = 0;
			v_vertB = 0.5f * Height;
		} else {
			// With a clamped V of 0.25, the top row is 0.75·Height tall and shows v 0.75 down to
			// 0, and the bottom row shows v 1 down to 0.75.
			v_vertB = (1 - yMousePos) * Height;
			yMousePos = 1 - yMousePos;
			yTopKeepVertsUV = 0;
			yMouseBlank = 1;
			yBottomKeepVertsUV = yMousePos;
		}

		//vertex offset
		Vertices[0] = new Vector3(_pivot.x, _pivot.y);
		Vertices[1] = new Vector3(_pivot.x + u_vertB, _pivot.y);
		Vertices[2] = new Vector3(_pivot.x + u_vertB, _pivot.y - v_vertB);
		Vertices[3] = new Vector3(_pivot.x, _pivot.y - v_vertB);

		Vertices[4] = new Vector3(_pivot.x + u_vertB, _pivot.y);
		Vertices[5] = new Vector3(_pivot.x + Width, _pivot.y);
		Vertices[6] = new Vector3(_pivot.x + Width, _pivot.y - v_vertB);
		Vertices[7] = new Vector3(_pivot.x + u_vertB, _pivot.y - v_vertB);

		Vertices[8] = new Vector3(_pivot.x, _pivot.y - v_vertB);
		Vertices[9] = new Vector3(_pivot.x + u_vertB, _pivot.y - v_vertB);
		Vertices[10] = new Vector3(_pivot.x + u_vertB, _pivot.y - Height);
		Vertices[11] = new Vector3(_pivot.x, _pivot.y - Height);

		Vertices[12] = new Vector3(_pivot.x + u_vertB, _pivot.y - v_vertB);
		Vertices[13] = new Vector3(_pivot.x + Width, _pivot.y - v_vertB);
		Vertices[14] = new Vector3(_pivot.x + Width, _pivot.y - Height);
		Vertices[15] = new Vector3(_pivot.x + u_vertB, _pivot.y - Height);

		// mouse pos UV offset
		UVs[0] = new Vector2(xMousePos, yMousePos);
		UVs[1] = new Vector2(xMouseBlank, yMousePos);
		UVs[2] = new Vector2(xMouseBlank, yTopKeepVertsUV);
		UVs[3] = new Vector2(xMousePos, yTopKeepVertsUV);

		UVs[4] = new Vector2(xLeftKeepVertsUV, yMousePos);
		UVs[5] = new Vector2(u_vertA, yMousePos);
		UVs[6] = new Vector2(u_vertA, yTopKeepVertsUV);
		UVs[7] = new Vector2(xLeftKeepVertsUV, yTopKeepVertsUV);

		UVs[8] = new Vector2(xMousePos, yMouseBlank);
		UVs[9] = new Vector2(xMouseBlank, yMouseBlank);
		UVs[10] = new Vector2(xMouseBlank, yBottomKeepVertsUV);
		UVs[11] = new Vector2(xMousePos, yBottomKeepVertsUV);

		UVs[12] = new Vector2(xLeftKeepVertsUV, yMouseBlank);
		UVs[13] = new Vector2(u_vertA, yMouseBlank);
		UVs[14] = new Vector2(u_vertA, yBottomKeepVertsUV);
		UVs[15] = new Vector2(xLeftKeepVertsUV, yBottomKeepVertsUV);

		UpdateVertices();
		// Recording the offsets stops LateUpdate from rebuilding again until they change.
		oldU_Offset = U_Offset;
		oldV_Offset = V_Offset;
	}

	public void CreateMeshAnimation(int x, int y)
	{
		if ( MeshAnimation ) {
			CleanMeshAnchors();
		}
		UVAnimation = false;
		// Requests outside 1..10 are clamped, so 0 becomes 1 and 15 becomes 10. Existing anchors
		// are destroyed first so they do not pile up as children.
		XQuads = Mathf.Clamp(x, 1, 10);
		YQuads = Mathf.Clamp(y, 1, 10);
		// создать новое кол-во вертексов

		int neededVertexes = (XQuads + 1) * (YQuads + 1);

		Vertices = new Vector3[neededVertexes];
		UVs = new Vector2[neededVertexes];
		MeshAnchors = new VertexAnchor[neededVertexes];

		float w = 1f / XQuads;
		float h = 1f / YQuads;

		for ( int x1 = 0; x1 < XQuads + 1; x1++ ) {
			float xx = _pivot.x + x1 * w * Width;
			float u = x1 * w;
			for ( int y1 = 0; y1 < YQuads + 1; y1++ ) {
				// For x = 2 and y = 1, there are 6 vertices. Vertex (x1=2, y1=1) lands at
				// pivot+(Width,-Height) with UV (1,0) and index 1*3+2 = 5.
				float yy = _pivot.y - y1 * h * Height;
				int index = GetVertexIndex(x1, y1);
				var go = new GameObject("VertexAnchor" + index);
				go.transform.parent = transform;
				VertexAnchor anc = go.AddComponent<VertexAnchor>();
				Vector3 pos;
				pos = new Vector3(xx, yy, 0);
				Vertices[index] = pos;
				anc.LocalPosition = pos;
				Vector2 uv = new Vector2(u, 1 - y1 * h);
				anc.UV = uv;
				UVs[index] = uv;
				MeshAnchors[index] = anc;
			}
		}

		MeshAnimation = true;
		IsClickable = false;
		SetMeshData();
	}

	protected void CleanMeshAnchors()
	{
		for ( int i = 0; i < MeshAnchors.Length; i++ ) {
			var anchor = MeshAnchors[i];
			if ( anchor != null ) {
				// Destroy is used only when playing inside the editor. In edit mode and in built
				// players, the anchor objects are removed immediately.
				if ( Application.isEditor && Application.isPlaying ) {
					Destroy(anchor.gameObject);
				} else {
					DestroyImmediate(anchor.gameObject);
				}
			}
		}
	}

	protected void SetMeshUV(Mesh mesh)
	{
		// Empty UVs are replaced by the full-quad set. When FullTexture is null, spriteTexture is
		// expected to be set.
		if ( UVs.Length == 0 ) {
			UVs = new Vector2 [] {
												new Vector2(0, 1),
												new Vector2(1, 1),
												new Vector2(1, 0),
												new Vector2(0, 0) };
		}
		if ( FullTexture != null ) {
			mesh.uv = UVs;
		} else {
			var uvs = new Vector2[UVs.Length];

			// Maps 0..1 into the atlas rectangle. With u0 = 0.5 and u1 = 0.75, a uvx of 1 maps to
			// 0.75 minus the correction. Only values exactly 0 or 1 are corrected, so inner grid
			// UVs are not nudged.
			float width = spriteTexture.u1 - spriteTexture.u0;
			float height = spriteTexture.v1 - spriteTexture.v0;

			for ( int i = 0; i < uvs.Length; i++ ) {
				float uvx = UVs[i].x;
				float uvy = UVs[i].y;

				float pixelCorrectU = 0;
				float pixelCorrectV = 0;

				if ( !DisablePixelAtlasCorrection ) {
					//если это вершия слева
					if ( uvx == 0 ) {
						pixelCorrectU = spriteTexture.PixelUCorrection;
					}

					//если это вершина справа
					if ( uvx == 1 ) {
						pixelCorrectU = -spriteTexture.PixelUCorrection;
					}

					//если это вершина снизу
					if ( uvy == 0 ) {
						pixelCorrectV = spriteTexture.PixelVCorrection;
					}

					//если это вершина сверху
					if ( uvy == 1 ) {
						pixelCorrectV = -spriteTexture.PixelVCorrection;
					}
				}

				uvs[i] = new Vector2(spriteTexture.u0 + uvx * width + pixelCorrectU, spriteTexture.v0 + pixelCorrectV + (uvy * height));
			}

			mesh.uv = uvs;
		}
	}

	protected void SetMeshTriangles(Mesh mesh)
	{
		int[] tris;
		if ( MeshAnimation ) {
			// Each grid cell gets two triangles, which is six indices. With XQuads = 2, cell (0,0)
			// uses 0,1,4 and 4,3,0.
			tris = new int[(XQuads * YQuads) * 6];

			int trIndex = 0;
			for ( int x = 0; x < XQuads; x++ ) {
				for ( int y = 0; y < YQuads; y++ ) {
					int bottomLeft = GetVertexIndex(x, y);
					int bottomRight = GetVertexIndex(x + 1, y);
					int topRight = GetVertexIndex(x + 1, y + 1);
					int topLeft = GetVertexIndex(x, y + 1);

					tris[trIndex] = bottomLeft;
					tris[trIndex + 1] = bottomRight;
					tris[trIndex + 2] = topRight;
					tris[trIndex + 3] = topRight;
					tris[trIndex + 4] = topLeft;
					tris[trIndex + 5] = bottomLeft;

					trIndex += 6;
				}
			}
		} else
			if ( UVAnimation ) {
				// Each of the four scrolling quads is triangulated from its own four vertices, so
				// they share no vertices.
				tris = new int[] { 0, 1, 2, 2, 3, 0, 4, 5, 6, 6, 7, 4, 8, 9, 10, 10, 11, 8, 12, 13, 14, 14, 15, 12 };
			} else {
				tris = new int[] { 0, 1, 2, 2, 3, 0 };
			}

		mesh.SetTriangles(tris, 0);
	}

	protected void SetMeshColors(Mesh mesh)
	{
		// The color array is resized to match the current vertex count, because the mesh rejects a
		// colors array of a different length.
		if ( VertexColors == null || VertexColors.Length != Vertices.Length ) {
			VertexColors = new Color[Vertices.Length];
		}
		for ( int i = 0; i < Vertices.Length; i++ ) {
			VertexColors[i] = SpriteColor;
		}

		mesh.colors = VertexColors;
	}

	//use once when texture assigned to mesh
	protected void SetMeshData()
	{
		// The existing MeshFilter and its mesh are reused. Clear drops the old triangles before
		// the new vertices are set, so stale indices cannot point beyond a smaller vertex array.
		if ( meshFilter == null ) {
			meshFilter = gameObject.GetComponent<MeshFilter>();
			if ( meshFilter == null ) {
				meshFilter = gameObject.AddComponent<MeshFilter>();
			}
		}
		var mesh = meshFilter.sharedMesh;
		if ( mesh == null ) {
			mesh = new Mesh();
		} else {
			mesh.Clear();
		}
		mesh.vertices = Vertices;
		SetMeshColors(mesh);
		SetMeshUV(mesh);
		SetMeshTriangles(mesh);
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();

		meshFilter.sharedMesh = mesh;
	}

	public void UpdateTexture(bool dontWarn = false)
	{
		// Area sprites only get warnings about leftover components and build no mesh. Textured
		// sprites get a mesh, a renderer without shadows or light probes, and a material.
		meshRenderer = gameObject.GetComponent<MeshRenderer>();
		if ( spriteTexture == null && FullTexture == null ) {
			if ( meshRenderer != null && !dontWarn ) {
				Debug.LogWarning("Sprite " + name + " without texture, but with renderer!", this);
			}

			if ( meshFilter != null && !dontWarn ) {
				Debug.LogWarning("Sprite " + name + " without texture, but with filter!", this);
			}

			return;
		}
		SetMeshData();

		if ( meshRenderer == null ) {
			meshRenderer = gameObject.AddComponent<MeshRenderer>();
			meshRenderer.castShadows = false;
			meshRenderer.useLightProbes = false;
			meshRenderer.receiveShadows = false;
		}

		if ( FullTexture != null ) {
			//simple sprite, no animations
			meshRenderer.sharedMaterial = new Material(Shader.Find("Unlit/ColorSprite"));
			meshRenderer.sharedMaterial.mainTexture = FullTexture;
			meshRenderer.sharedMaterial.color = new Color(1, 1, 1, 1);
		} else
			if ( spriteTexture != null ) {
				if ( spriteTexture.Sheet.SheetMaterial == null ) {
					Debug.LogWarning("Sheet doesn't contain material!", spriteTexture.Sheet);
				}

				meshRenderer.sharedMaterial = spriteTexture.Sheet.SheetMaterial;
			}
	}

	public void Awake()
	{
		// With a zero size, nothing is set up and myTransform stays null, so Center, Depth,
		// MouseCheck and the gizmos cannot be used.
		if ( Width == 0 || Height == 0 ) {
			return;
		}

		if ( spriteTexture != null && spriteTexture.Sheet == null ) {
			Debug.LogError("Sprite " + name + " has damaged sprite texture!");
		}
		myTransform = transform;
		UpdateTexture();
		UpdateColor();

		OriginalDepth = myTransform.position.z;
	}

	virtual protected void OnDrawGizmos()
	{
		// The grid is always outlined. The plain outline appears only for clickable sprites, or
		// outside play for untextured areas. It is green when clickable and red otherwise.
		if ( MeshAnimation ) {
			DrawMeshGizmos();
			return;
		}

		if ( !IsClickable && (spriteTexture != null || FullTexture != null) ) {
			return;
		}

		if ( (spriteTexture == null) && (FullTexture == null) && !IsClickable && Application.isPlaying ) {
			return;
		}
		if ( Vertices.Length == 0 || myTransform == null ) {
			return;
		}

		if ( UVAnimation ) {
			return;
		}
		Gizmos.color = IsClickable ? Color.green : Color.red;
		Gizmos.DrawLine(myTransform.TransformPoint(Vertices[0]), myTransform.TransformPoint(Vertices[1]));
		Gizmos.DrawLine(myTransform.TransformPoint(Vertices[1]), myTransform.TransformPoint(Vertices[2]));
		Gizmos.DrawLine(myTransform.TransformPoint(Vertices[2]), myTransform.TransformPoint(Vertices[3]));
		Gizmos.DrawLine(myTransform.TransformPoint(Vertices[3]), myTransform.TransformPoint(Vertices[0]));
	}

	private void DrawMeshGizmos()
	{
		// Draws the outline of each grid cell in world space.
		for ( int i = 0; i < XQuads; i++ ) {
			for ( int k = 0; k < YQuads; k++ ) {
				Vector3 bottomLeft = myTransform.TransformPoint(Vertices[GetVertexIndex(i, k)]);
				Vector3 bottomRight = myTransform.TransformPoint(Vertices[GetVertexIndex(i + 1, k)]);
				Vector3 topRight = myTransform.TransformPoint(Vertices[GetVertexIndex(i + 1, k + 1)]);
				Vector3 topLeft = myTransform.TransformPoint(Vertices[GetVertexIndex(i, k + 1)]);

				Gizmos.DrawLine(bottomLeft, bottomRight);
				Gizmos.DrawLine(bottomRight, topRight);
				Gizmos.DrawLine(topRight, topLeft);
				Gizmos.DrawLine(topLeft, bottomLeft);
			}
		}
	}

	//виден при выделении не только иконки, но также и всех дочерних объектов
	virtual protected void OnDrawGizmosSelected()
	{
		// Uses the same filter as OnDrawGizmos, but flattens the corners to z = 0.
		if ( MeshAnimation ) {
			return;
		}
		if ( !IsClickable && (spriteTexture != null || FullTexture != null) ) {
			return;
		}

		if ( (spriteTexture == null) && (FullTexture == null) && !IsClickable && Application.isPlaying ) {
			return;
		}
		if ( Vertices.Length == 0 || myTransform == null ) {
			return;
		}

		if ( UVAnimation ) {
			return;
		}

		Gizmos.color = IsClickable ? Color.green : Color.red;
		Vector3 bottomLeft = myTransform.TransformPoint(Vertices[0]);
		bottomLeft.z = 0;
		Vector3 bottomRight = myTransform.TransformPoint(Vertices[1]);
		bottomRight.z = 0;
		Vector3 topRight = myTransform.TransformPoint(Vertices[2]);
		topRight.z = 0;
		Vector3 topLeft = myTransform.TransformPoint(Vertices[3]);
		topLeft.z = 0;
		Gizmos.DrawLine(bottomLeft, bottomRight);
		Gizmos.DrawLine(bottomRight, topRight);
		Gizmos.DrawLine(topRight, topLeft);
		Gizmos.DrawLine(topLeft, bottomLeft);
	}

	#region hard logic methods
	public bool MouseCheck(float x, float y, out float depth)
	{
		// A non-interactive sprite or a miss returns false with depth float.MaxValue. A hit
		// returns the world z. Sprites that only block clicks still register hits.
		depth = float.MaxValue;

		if ( !IsClickable && !BlocksClicks ) {
			return false;
		}

		if ( !PointAreaTest(x, y) ) {
			return false;
		}

		depth = myTransform.position.z;
		return true;
	}

	public Rect ScreenRectangle
	{
		// The getter is the axis-aligned world bounds of the vertices. The setter turns a world
		// rectangle into local corners in the same order as ResetVertices, and is ignored in both
		// animation modes.
		get
		{
			return GetScreenRectangle();
		}
		set
		{
			if ( UVAnimation || MeshAnimation ) {
				return;
			}

			// Set here because this may run before Awake.
			if ( myTransform == null ) {
				myTransform = transform;
			}

			Vertices = new Vector3 [] {
													myTransform.InverseTransformPoint(new Vector3(value.xMin, value.yMax)),
													myTransform.InverseTransformPoint(new Vector3(value.xMax, value.yMax)),
													myTransform.InverseTransformPoint(new Vector3(value.xMax, value.yMin)),
													myTransform.InverseTransformPoint(new Vector3(value.xMin, value.yMin)) };
			for ( int i = 0; i < Vertices.Length; i++ ) {
				Vertices[i].z = 0;
			}
			UpdateVertices();
		}
	}

	protected Rect GetScreenRectangle()
	{
		float minx, miny;
		minx = miny = float.MaxValue;

		float maxx, maxy;
		maxx = maxy = float.MinValue;

		// World vertices (0,0), (50,0), (50,-50) and (0,-50) give Rect(0,-50,50,50).
		foreach ( var vertex in Vertices ) {
			Vector3 pixelTo = myTransform.TransformPoint(vertex);
			if ( pixelTo.x < minx ) {
				minx = pixelTo.x;
			}
			if ( pixelTo.x > maxx ) {
				maxx = pixelTo.x;
			}
			if ( pixelTo.y < miny ) {
				miny = pixelTo.y;
			}
			if ( pixelTo.y > maxy ) {
				maxy = pixelTo.y;
			}
		}

		return new Rect(minx, miny, maxx - minx, maxy - miny);
	}

	//true - we clicked on it
	public bool PointAreaTest(float x, float y)
	{
		//for sure proper check
		Vector3 mouseRelTransform = myTransform.InverseTransformPoint(x, y, 0);

		//if it is a mesh then we can't trust quad checking
		if ( MeshAnimation ) {
			return false;
		}

		if ( UVAnimation ) {
			return false;
		}

		// check with area
		if ( !Utils.PointInQuad2D(mouseRelTransform, Vertices) ) {
			return false;
		}

		return true;
	}

	#endregion

	#region Init

	/// <summary>
	/// Registration is deferred to Update.
	/// </summary>
	public void OnEnable()
	{
		RegisterMe = true;
	}

	public void OnDisable()
	{
		// In edit mode nothing was registered, so nothing is unregistered.
		if ( Application.isEditor && !Application.isPlaying ) {
			return;
		}
		SpriteManager.UnRegisterSprite(this);
	}

	#endregion


	/// <summary>
	/// Clears both textures and removes the renderer and filter at once, leaving IsArea true.
	/// </summary>
	public void SwitchToArea()
	{
		Debug.Log("Switching " + name + " to area", this);
		FullTexture = null;
		spriteTexture = null;

		if ( meshRenderer != null ) {
			DestroyImmediate(meshRenderer);
		}
		if ( meshFilter != null ) {
			DestroyImmediate(meshFilter);
		}
	}

	/// <summary>
	/// Reports whether any vertex or UV differs from its anchor. In edit mode, LateUpdate uses this
	/// to skip rebuilding an unchanged grid.
	/// </summary>
	protected bool AnimationChange()
	{
		for ( int i = 0; i < MeshAnchors.Length; i++ ) {
			if ( Vertices[i] != MeshAnchors[i].LocalPosition ) {
				return true;
			}
		}

		for ( int j = 0; j < MeshAnchors.Length; j++ ) {
			if ( UVs[j] != MeshAnchors[j].UV ) {
				return true;
			}
		}

		return false;
	}

	private void Start()
	{
	}

	public void UpdateColor()
	{
		// Colors are rewritten on a color change, or when the color array no longer matches the
		// vertex count.
		if ( SpriteColor != OldSpriteColor || VertexColors == null || VertexColors.Length != Vertices.Length ) {
			OldSpriteColor = SpriteColor;
			if ( meshFilter != null ) {
				SetMeshColors(meshFilter.sharedMesh);
			}
		}
	}

	private void Update()
	{
		if ( Application.isEditor && !Application.isPlaying ) {
			return;
		}
		if ( RegisterMe ) {
			// Stays true until SpriteManager accepts the sprite.
			RegisterMe = !SpriteManager.RegisterSprite(this);
		}
	}

	public void ColorCheck()
	{
		// Logs the first vertex color from the shared mesh.
		var colors = meshFilter.sharedMesh.colors;
		Debug.Log("color is " + colors[0]);
	}

	private void LateUpdate()
	{
		#region depth
		// Runs the depth lock first, then the color push, then whichever animation layout is
		// active.
		if ( KeepDepthInGame ) {
			Vector3 pos = myTransform.position;
			if ( Mathf.Abs(pos.z - OriginalDepth) > 0.01f ) {
				pos.z = OriginalDepth;
				myTransform.position = pos;
			}
		}
		#endregion

		UpdateColor();

		#region mesh animation
		if ( MeshAnimation ) {
			// In edit mode, the grid is rebuilt only when an anchor has moved.
			if ( Application.isEditor && !Application.isPlaying && !AnimationChange() ) {
				return;
			}
			SetVerticesFromAnchors();
			SetUVSFromAnchors();
			UpdateVertices();
		}
		#endregion

		#region UV animation
		if ( UVAnimation ) {
			if ( U_Offset != oldU_Offset || V_Offset != oldV_Offset ) {
				UpdateUVAnimation();
				UpdateVertices();
			}
		}
		#endregion
	}
}
