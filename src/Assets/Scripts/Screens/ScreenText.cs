/*
 * Draws a string with a TextMesh child, plus an optional shadow TextMesh offset from it and an
 * optional background Sprite fitted to the text bounds. Reset builds the main text child, and the
 * ShadowedText and TextBackground setters create or destroy the other children. Setting Text, or
 * toggling Bold, Italics or Wrapped, rebuilds the mesh string through SetTextRaw or
 * SetTextWrapped. Both copy the result to the shadow and refit the background. When a Sprite
 * shares the object, Start subscribes to its vertex updates so RecenterOnSprite can place the text
 * at an anchor point of the sprite's rectangle. That rectangle also becomes the wrapping limit.
 */
using System;
using UnityEngine;

[ExecuteInEditMode()]
public class ScreenText : MonoBehaviour
{
	[HideInInspector]
	public TextMesh MainTextMesh, ShadowTextMesh;
	
	[HideInInspector]
	public Renderer MainTextRenderer;

	[HideInInspector]
	public string OriginalText;

	[HideInInspector]
	public Sprite SpriteArea;

	[HideInInspector]
	public Transform ShadowTransform, MainTransform;

	[HideInInspector]
	[SerializeField]
	protected string _LocalizedTextID;

    [HideInInspector]
    [SerializeField]
    protected bool _bold, _italics;

    [HideInInspector]
    [SerializeField]
    protected bool _wrapped;

	#region Background
    [SerializeField]
    [HideInInspector]
    protected float _backgroundBottomEdge = 0.0f;

	[SerializeField]
	[HideInInspector]
	protected bool _textBackground;

	[HideInInspector]
	public Sprite TextBackgroundSprite;
	#endregion

    /// <summary>
    /// Wrapping limits in world units; RecenterOnSprite copies them from the sprite rectangle, and
    /// a maxWidth of 0 turns wrapping off.
    /// </summary>
    [SerializeField]
    protected float maxWidth, maxHeight;

	[HideInInspector]
	[SerializeField]
	protected float _backgroundHorizontalEdge = 2f, _backgroundVerticalEdge = 2f;
	/// <summary>
	/// Distance the shadow sits right of and below the main text; ShadowedText starts it at 0.15 of
	/// the font size.
	/// </summary>
	protected float shadowOffset = 1f;

	//only writable if inited in the editor
    public TextAnchor TextAnchor
    {
        get
        {
            return MainTextMesh.anchor;
        }
        set
        {
            // The anchor decides which point of the sprite rectangle the text attaches to, so the
            // text is placed again.
            this.MainTextMesh.anchor = value;
            if (ShadowTextMesh != null) ShadowTextMesh.anchor = value;
            RecenterOnSprite();
        }
    }

	public string Text {
		get {
			return OriginalText;
		}
		
		set {
			// Unchanged text is ignored, so code that needs a rebuild must first change
			// OriginalText, as Bold, Italics, Wrapped and RecenterOnSprite do.
			if (OriginalText == value)
				return;
			
			OriginalText = value;
			
			if (_wrapped)
				SetTextWrapped(value);
			else
				SetTextRaw(TaggedText(value));
		}
	}

    /// <summary>
    /// Puts bold outside italics; with both on, "hi" becomes
    /// &lt;b&gt;&lt;i&gt;hi&lt;/i&gt;&lt;/b&gt;.
    /// </summary>
    protected string TaggedText(string text)
    {
        if (Bold == false && Italics == false)
            return text;

        return (Bold ? "<b>" : String.Empty)+
               (Italics ? "<i>" : String.Empty)+
               text+
               (Italics ? "</i>" : String.Empty) +
               (Bold ? "</b>" : String.Empty);
    }


	public string LocalizedTextID {
		get {
			return _LocalizedTextID;
		}
		set {
			_LocalizedTextID = value;
			// A null or empty ID keeps the current text; any other ID looks the text up through
			// TextBase and goes through the Text setter.
			if (!String.IsNullOrEmpty(_LocalizedTextID))
				Text = TextBase.GetText(value);
		}
	}

    public bool Bold
    {
        get
        {
            return _bold;
        }
        set
        {
            if (_bold == value)
                return;
            
            _bold = value;
            string text = OriginalText;
            OriginalText = null; // else Text sees no change and keeps the old mesh
            Text = text;
        }
    }


    public bool Italics
    {
        get
        {
            return _italics;
        }
        set
        {
            if (_italics == value)
                return;

            _italics = value;
            string text = OriginalText;
            OriginalText = null; // else Text sees no change and keeps the old mesh
            Text = text;
        }
    }

    public bool Wrapped
    {
        get
        {
            return _wrapped;
        }
        set
        {
            if (_wrapped == value)
                return;

            _wrapped = value;
            string text = OriginalText;
            OriginalText = null; // else Text sees no change and keeps the old mesh
            Text = text;
        }
    }

	//text color can be changed willy-nilly later on
	public Color TextColor {
		get {
			return MainTextMesh.color;
		}
		set {
			// Only the main mesh changes; the shadow's colour is set separately through
			// ShadowColor.
			if (MainTextMesh.color == value)
				return;
			
			MainTextMesh.color = value;
		}
	}

	public Color ShadowColor
    {
        get
        {
            // Black is reported when there is no shadow, and the setter then does nothing.
            return ShadowTextMesh != null ? ShadowTextMesh.color : Color.black;
        }
        set
        {
            //no shadow
            if (ShadowTextMesh != null)
            {
                if (ShadowTextMesh.color == value)
                    return;

                ShadowTextMesh.color = value;
            }
        }
    }

	public Color BackgroundColor {
		get {
			return TextBackgroundSprite != null ? TextBackgroundSprite.SpriteColor : Color.black;
		}
		set {
			if (TextBackgroundSprite != null)
			{
				if (TextBackgroundSprite.SpriteColor == value)
					return;
				
				TextBackgroundSprite.SpriteColor = value;
			}
		}
	}

	public float BackgroundHorizontalEdge {
		get {
			return _backgroundHorizontalEdge;
		}
		set {
			if (_backgroundHorizontalEdge == value)
				return;
			
			_backgroundHorizontalEdge = value;
			UpdateBackground();
		}
	}
	
	public float BackgroundVerticalEdge {
		get {
			return _backgroundVerticalEdge;
		}
		set {
			if (_backgroundVerticalEdge == value)
				return;
			
			_backgroundVerticalEdge = value;
			UpdateBackground();
		}
	}

    public float BackgroundBottomEdge
    {
        get
        {
            return _backgroundBottomEdge;
        }
        set
        {
            if (_backgroundBottomEdge == value)
                return;

            _backgroundBottomEdge = value;
            UpdateBackground();
        }
    }

	public Font Font {
		get {
			return MainTextMesh.font;
		}
		set {
			if (MainTextMesh.font == value)
				return;

			// SetFont also puts the font's material on each mesh's renderer, so glyphs draw from
			// the new font texture.
			SetFont(MainTextMesh, value);
			SetFont(ShadowTextMesh, value);
			
			UpdateBackground();
		}
	}

	protected void SetFont(TextMesh mesh, Font font)
	{
		// A null font is skipped, so this path cannot clear the font.
		if (font == null || mesh == null)
			return;

		mesh.font = font;
		mesh.GetComponent<MeshRenderer>().material = font.material;
	}

	public int FontSize {
		get {
			return MainTextMesh.fontSize;
		}
		set {
			if (MainTextMesh.fontSize == value) 
				return; 

			MainTextMesh.fontSize = value;
			if (ShadowTextMesh != null) ShadowTextMesh.fontSize = value;
			UpdateBackground();
		}
	}

	//editor only
	public bool ShadowedText {
		get {
			return ShadowTextMesh != null;
		}
		set {
			if (value)
			{
				if (ShadowTextMesh == null)
				{
					GameObject shadowObj = new GameObject("text shadow");
					shadowObj.layer = gameObject.layer;
                    shadowObj.transform.parent = transform;
					ShadowTextMesh = shadowObj.AddComponent<TextMesh>();
					ShadowTextMesh.anchor = MainTextMesh.anchor;
					ShadowTextMesh.text = Text;
					ShadowTextMesh.font = Font;
					// Same character size that Reset gives the main mesh, so both meshes render at
					// one scale.
					ShadowTextMesh.characterSize = 10f;
					ShadowTextMesh.color = Color.black;
	
					ShadowTransform = ShadowTextMesh.transform;
	
					// Example: font size 20 gives a shadow offset of 3.
					SetShadowOffset(FontSize * 0.15f); 
					UpdateBackground();
				}
			}
			else if (ShadowTextMesh != null)
			{
				// Removes the whole shadow child object created above, not only its TextMesh.
				DestroyImmediate(ShadowTextMesh.gameObject);
				ShadowTextMesh = null;
				UpdateBackground();
			}
		}
	}
	
	public float ShadowOffset {
		get {
			return shadowOffset;
		}
		set {
			if (shadowOffset == value)
				return;

			SetShadowOffset(value);
            UpdateBackground();
		}
	}

	public bool TextBackground {
		get {
			return _textBackground;
		}
		set {
			if (_textBackground == value) 
				return;

			_textBackground = value;
			if (value)
			{
				if (TextBackgroundSprite == null)
				{
					GameObject back = new GameObject("Background");
					back.layer = gameObject.layer;
                    back.transform.parent = transform;	//so that it enables and dissables with this object
					// Local z of 0.2, further along z than the shadow's 0.1 offset.
					back.transform.localPosition = new Vector3(0.0f, 0.0f, 0.2f);
					
					TextBackgroundSprite = back.AddComponent<Sprite>();
					
					// Awake is called by hand so the new Sprite is set up before its vertices and
					// colour are used in this same call.
					TextBackgroundSprite.Awake();
					TextBackgroundSprite.ResetVertices(false);
					TextBackgroundSprite.SpriteColor = Color.black;
					
					UpdateBackground();
				}
			}
			else
			{
				if (TextBackgroundSprite != null)
					DestroyImmediate(TextBackgroundSprite.gameObject); // the Background object made for it
				
				TextBackgroundSprite = null;
			}
		}
	}

	public Texture BackgroundTexture {
		get {
			return TextBackgroundSprite == null ? null : TextBackgroundSprite.FullTexture;
		}
		set {
			if (TextBackgroundSprite != null)
			{
				if (TextBackgroundSprite.FullTexture == value)
					return;
				
				TextBackgroundSprite.FullTexture = value;
				// A full texture and a packed part are not used together: setting one clears the
				// other before the sprite refreshes.
				if (value != null)
					TextBackgroundSprite.spriteTexture = null;
				
				TextBackgroundSprite.UpdateTexture(false);
			}
		}
	}

	public PackedTexture BackgroundTexturePart {
		get {
			return TextBackgroundSprite == null ? null : TextBackgroundSprite.spriteTexture;
		}
		set {
			if (TextBackgroundSprite != null)
			{
				if (TextBackgroundSprite.spriteTexture == value)
					return;
				
				TextBackgroundSprite.spriteTexture = value;
				if (value != null)
					TextBackgroundSprite.FullTexture = null;
				
				TextBackgroundSprite.UpdateTexture(false);
			}
		}
	}

	protected void SetShadowOffset(float offset)
	{
		shadowOffset = offset;
		if (ShadowTextMesh != null)
		{
			// Offsets from the main text's world position, e.g. offset 3 puts the shadow 3 right,
			// 3 down and 0.1 further along z.
			ShadowTransform.position = MainTransform.position + new Vector3(offset, -offset, 0.1f);
		}
	}
	
	//call to move background based around new text comfigs
	protected void UpdateBackground()
	{
		if (TextBackgroundSprite == null)
			return;

		// Fits the main text renderer's world bounds only; the shadow's offset is not included.
		Bounds box = MainTextRenderer.bounds;

		// Example: bounds starting at (10,20), sized 50x12, with both edges 2 and bottom 0 give a
		// rect at (8,18) sized 54x16. A bottom edge of 1 raises the bottom by 1 and cuts the
		// height to 15, while the top stays.
		Rect rect = new Rect(box.min.x - BackgroundHorizontalEdge, box.min.y - BackgroundVerticalEdge + BackgroundBottomEdge,
		                     box.size.x + 2f * BackgroundHorizontalEdge, box.size.y + 2f * BackgroundVerticalEdge - BackgroundBottomEdge);

		TextBackgroundSprite.ScreenRectangle = rect;
	}

	protected void SetTextWrapped(string text)
	{
		// No width limit or nothing to wrap: the tagged text is set as it is.
		if (maxWidth == 0 || String.IsNullOrEmpty(text))
		{
			SetTextRaw(TaggedText(text));
			return;
		}
		MainTextMesh.text = TaggedText(text);
		// Text that already fits both limits is kept whole, skipping the word loop.
		if (MainTextRenderer.bounds.size.x <= maxWidth)
		{
			if (MainTextRenderer.bounds.size.y <= maxHeight)
			{
                if (ShadowTextMesh != null)
                    ShadowTextMesh.text = MainTextMesh.text;
				UpdateBackground();
				return;
			}
		}

		//word wrapping scheme:
		//+for each segment in text (seperated by \n)
		//-split it by word
		//-start a new string
		//-add back words until it is too big
		//-set the segment text to the added words
		//-in the next segment, add a \n
		string[] lines = text.Split('\n');
		string newStr = String.Empty;
		
		for (int i = 0; i < lines.Length; ++i)
		{
			string line = lines[i];
			string[] words = line.Split(' ');
			string subString = String.Empty;
			
			for (int j = 0; j < words.Length; ++j)
			{
				// Empty pieces from repeated spaces are skipped.
				string word = words[j].Trim();
				if (String.IsNullOrEmpty(word)) continue;
				// Kept so the text can fall back to the words that still fitted.
				string lastSubString = subString;
				
				//add a space if this isnt the first word in the string
				if (j == 0)
				{
					subString = words[0];
					MainTextMesh.text = TaggedText(newStr + subString);
				}
				if (j > 0)
				{
					subString = subString + " " + word;
					MainTextMesh.text = TaggedText(newStr + subString);
				}
				
				// The measured string includes the finished lines in newStr, so this is the height
				// of the whole text so far. Past maxHeight, the rest is dropped and the text ends
				// at the last fitting words.
				float height = MainTextRenderer.bounds.size.y;
				if (height > maxHeight)
				{
					SetTextRaw(TaggedText(newStr + lastSubString));
					return;
				}
				
				float size = MainTextRenderer.bounds.size.x;
				// Too wide: the word moves to a new line, and the height is checked again because
				// the break added a line.
				if (size > maxWidth)
				{
					subString = lastSubString + "\n" + word;
					MainTextMesh.text = TaggedText(newStr + subString);
					height = MainTextRenderer.bounds.size.y;
					if (height > maxHeight)
					{
						SetTextRaw(TaggedText(newStr + lastSubString));
						return;
					}
				}
			}
			// newStr gets a newline after each input line, while the mesh keeps the last measured
			// string, which ends without one.
			newStr = newStr + subString + '\n';
		}

        // The shadow copies the mesh text, which already carries the tags.
        if (ShadowTextMesh != null)
            ShadowTextMesh.text = MainTextMesh.text;

        UpdateBackground();
	}

	protected void SetTextRaw(string text)
	{
		MainTextMesh.text = text;
        if (ShadowTextMesh != null)
            ShadowTextMesh.text = text;
		UpdateBackground();
	}

	// Use this for initialization
	void Start ()
	{
		//hook up to an owner
		SpriteArea = GetComponent<Sprite>();
		// Without a Sprite, the text only follows this transform, and only when RecenterOnSprite
		// is called.
		if (SpriteArea != null)
		{
			SpriteArea.OnVerticesUpdate += SpriteArea_OnVerticesUpdate;
			RecenterOnSprite();
		}
	}

	void SpriteArea_OnVerticesUpdate (Sprite sprite)
	{
		RecenterOnSprite();
	}

	// Update is called once per frame
	void Update ()
	{
	}
	
	public void RecenterOnSprite()
	{
		Vector3 newPos = transform.position;
		if (SpriteArea == null)
		{
			MainTransform.position = newPos;
			SetShadowOffset(ShadowOffset);
			return;
		}
		
		Rect r = SpriteArea.ScreenRectangle;

		// The text is put 0.5 lower on z than this object.
		newPos.z -= 0.5f;
		// Example: a rect at (10,20) sized 100x40 puts UpperLeft at (10,60) and MiddleCenter at
		// (60,40).
		switch (TextAnchor)
		{
		case TextAnchor.LowerCenter:
			newPos.x = r.xMin + r.width * 0.5f;
			newPos.y = r.yMin;
			break;
			
		case TextAnchor.LowerLeft:
			newPos.x = r.xMin;
			newPos.y = r.yMin;
			break;
			
		case TextAnchor.LowerRight:
			newPos.x = r.xMax;
			newPos.y = r.yMin;
			break;
		
		case TextAnchor.MiddleCenter:
			newPos.x = r.xMin + r.width * 0.5f;
			newPos.y = r.yMax - r.height * 0.5f;
			break;
			
		case TextAnchor.MiddleLeft:
			newPos.x = r.xMin;
			newPos.y = r.yMax - r.height * 0.5f;
			break;
			
		case TextAnchor.MiddleRight:
			newPos.x = r.xMax;
			newPos.y = r.yMax - r.height * 0.5f;
			break;
		
		case TextAnchor.UpperCenter:
			newPos.x = r.xMin + r.width * 0.5f;
			newPos.y = r.yMax;
			break;
			
		case TextAnchor.UpperLeft:
			newPos.x = r.xMin;
			newPos.y = r.yMax;
			break;
			
		case TextAnchor.UpperRight:
			newPos.x = r.xMax;
			newPos.y = r.yMax;
			break;
		}

		//don't recenter something that's not moving or resizing!
		if ((MainTransform.position - newPos).sqrMagnitude < 0.01 && maxWidth == r.width && maxHeight == r.height)
			return;

		MainTransform.position = newPos;
		SetShadowOffset(ShadowOffset);
		
		//also for wrapped text
		maxWidth = r.width;
		maxHeight = r.height;
		
		//force an update on the text string
		string oldS = OriginalText;
		// Setting empty and then the old text gets past the unchanged-text check in Text, so the
		// text rewraps to the new limits.
		Text = String.Empty;
		Text = oldS;

        UpdateBackground();
	}

	protected void Reset()
	{
		// Reset is the Unity editor callback for adding or resetting the component; it replaces
		// any existing text child.
		if (MainTextMesh != null)
			DestroyImmediate(MainTextMesh.gameObject);

		GameObject obj = new GameObject("text");
		obj.layer = gameObject.layer;
		MainTransform = obj.transform;
		MainTransform.parent = transform;
		MainTransform.localPosition = Vector3.zero;

		MainTextMesh = obj.AddComponent<TextMesh>();
		// Starts with no font; assign one through Font so the renderer material is set too.
		MainTextMesh.font = null;
		MainTextMesh.characterSize = 10f;

		// Cached renderer whose bounds drive wrapping and the background fit.
		MainTextRenderer = MainTextMesh.renderer;
	}
}
