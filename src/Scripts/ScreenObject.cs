/*
 * A MonoBehaviour for an interactive scene object built from the Sprite components under its
 * transform, with nested ScreenObjects kept in a separate list. RecheckSprites walks the hierarchy
 * to fill AllSprites and SubObjects, stopping at each nested ScreenObject, which then collects its
 * own. Showing and hiding go through IsEnabled: FadeIn and FadeOut start the sprite faders, Update
 * counts fadeTimer down, and OnFadeOutEnd deactivates the GameObject. State names and mouse or
 * item events are passed to CustomScript, while ObjectState keeps sprite lists imported from the
 * script and is ticked each frame. OnScreenSave writes a node named by SaveFileName, and
 * OnScreenReset and OnScreenLoad read that node back through GameMaster.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using GameCommands;

public class ScreenObject : MonoBehaviour {

    /// <summary>
    /// Default fade length in seconds for FadeIn and FadeOut; IsEnabled also divides by it to turn
    /// the time left in a fade-out into a starting fraction.
    /// </summary>
    protected const float TimeToFade = 0.2f;
    protected string _currentStateID;
    protected int _currentStateIDX;
    protected ObjectState _currentStateObject;
	/// <summary>
	/// Awake replaces any value whose integer is above 12 with HandPicked.
	/// </summary>
	public MouseCursor.MouseCursorType CursorType;
	
	[HideInInspector]
    public Transform myTrans;
	
	[HideInInspector]
	public bool MouseHovering = false;
	public string HintIdentifier;
	public bool DontShowSparkle = false;

    /// <summary>
    /// A named state listing the sprites to hide, show, fade in or fade out when it activates, and
    /// whether it moves on to NextState after a transition.
    /// </summary>
    [Serializable]
    public class ObjectState
    {
        /// <summary>
        /// TimeTick only acts on ForceTime; with the other types nothing in TimeTick sets
        /// DoTransition.
        /// </summary>
        public enum TransitionStateType
        {
            ForceTime,
            Sound,
            Animation,
            Longest
        }
        public string Name;
        public bool Transitionary;
        public bool DoTransition;
        public TransitionStateType TransitionType;
        public string NextState;
        public List<Sprite> HiddenSprites = new List<Sprite>();
        public List<Sprite> ShownSprites = new List<Sprite>();
        public List<Sprite> FadeInSprites = new List<Sprite>();
        public List<Sprite> FadeOutSprites = new List<Sprite>();
        /// <summary>
        /// Length in seconds of both fade directions, and for ForceTime also the time before
        /// EndState runs.
        /// </summary>
        public float FadeOutLength = .5f;
        protected float _timer;
        public ObjectState()
        {
        }
        public ObjectState(string name)
        {
            Name = name;
        }
        /// <summary>
        /// The lists are applied in order (hidden, shown, fade-out, fade-in), so a sprite found in
        /// several lists keeps the last setting. Fade-out sprites start opaque and fade-in sprites
        /// start transparent so TimeTick can ramp them.
        /// </summary>
        public void ActivateState()
        {
            foreach (Sprite spr in HiddenSprites)
            {
                spr.Hidden = true;
            }
            foreach (Sprite spr in ShownSprites)
            {
                spr.Hidden = false;
            }
            foreach (Sprite spr in FadeOutSprites)
            {
                spr.Hidden = false;
                spr.SpriteColor.a = 1;
            }
            foreach (Sprite spr in FadeInSprites)
            {
                spr.Hidden = false;
                spr.SpriteColor.a = 0;
            }
        }
        /// <summary>
        /// Alpha is elapsed time over FadeOutLength, clamped to 0..1. With FadeOutLength 0.5 and
        /// 0.2 s accumulated, fade-in sprites get 0.4 and fade-out sprites get 0.6; after 0.5 s
        /// they stay at 1 and 0.
        /// </summary>
        public void TimeTick(float time)
        {
            _timer += time;
            if (FadeInSprites.Count != 0 || FadeOutSprites.Count !=0)
            {
                float clr = Mathf.Clamp01(_timer / FadeOutLength);
                foreach (Sprite spr in FadeInSprites)
                {
                    spr.SpriteColor.a = clr;
                }
                foreach (Sprite spr in FadeOutSprites)
                {
                    spr.SpriteColor.a = 1 - clr;
                }
            }
            if (Transitionary)
            {
                switch (TransitionType)
                {
                    case TransitionStateType.ForceTime:
                        // The comparison is strict, so the state ends on the first tick after
                        // _timer passes FadeOutLength, not when it equals it.
                        if (_timer > FadeOutLength)
                        {
                            EndState();
                        }
                        break;
                }
            }
        }
        /// <summary>
        /// Snaps both fades to their final look and restores the alpha of faded-out sprites to 1
        /// while hiding them, so they show opaque the next time they are unhidden. DoTransition is
        /// read by ScreenObject.Update, which then switches to NextState.
        /// </summary>
        protected void EndState()
        {
            foreach (Sprite spr in FadeInSprites)
            {
                spr.SpriteColor.a = 1;
            }
            foreach (Sprite spr in FadeOutSprites)
            {
                spr.SpriteColor.a = 1;
                spr.Hidden = true;
            }
            DoTransition = true;
        }
        /// <summary>
        /// Reads only the script's OnState event. Each SpriteControll command adds its Targets to
        /// ShownSprites when Value is true, and to HiddenSprites otherwise. Other command types are
        /// ignored. Without Events or an OnState event, nothing changes.
        /// </summary>
        public void ImportFromScript(GameCommands.CodeClass state)
        {
            if (state.Events == null)
            {
                return;
            }
            CommandEvent ev;
            if (!state.Events.TryGetValue("OnState", out ev))
            {
                return;
            }
            for (int i = 0; i < ev.Commands.Count; i++)
            {
                GameCommand cmd = ev.Commands[i];
                SpriteControll sc = cmd as SpriteControll;
                if (sc != null)
                {
                    if (sc.Value)
                    {
                        AddSprites(ShownSprites, sc.Targets);
                    }
                    else
                    {
                        AddSprites(HiddenSprites, sc.Targets);
                    }
                }

            }
        }
        /// <summary>
        /// Appends only sprites not already present, so importing the same script twice adds no
        /// duplicates.
        /// </summary>
        protected void AddSprites(List<Sprite> target, List<Sprite> source)
        {
            foreach (Sprite spr in source)
            {
                if (!target.Contains(spr))
                {
                    target.Add(spr);
                }
            }
        }
    }
    /// <summary>
    /// Read from CustomScript, and null when there is none. Setting it calls SetState without
    /// testCheck.
    /// </summary>
    public string CurrentState
    {
        get
        {
            if (CustomScript != null)
            {
                return CustomScript.CurrentStateName;
            }
            return null;
        }
        set
        {
            SetState(value);
        }
    }
    /// <summary>
    /// Returns false when no script is attached.
    /// </summary>
    public bool HasState(string state)
    {
        if (CustomScript != null)
        {
            return CustomScript.HasState(state);
        }
        return false;
    }
    public List<ObjectState> AllStates = new List<ObjectState>();
    public string DefaultState = string.Empty;
    /// <summary>
    /// Linear search by Name that returns the first match, or null.
    /// </summary>
    protected ObjectState GetState(string state)
    {
        for (int i = 0; i < AllStates.Count; i++)
        {
            if (AllStates[i].Name == state)
            {
                return AllStates[i];
            }
        }
        return null;
    }
    /// <summary>
    /// With testCheck it re-tests the script's current state name; otherwise it asks the script to
    /// reset its state. Does nothing without a script.
    /// </summary>
    public void ResetState(bool testCheck = false)
    {
        if (CustomScript != null)
        {
            if (testCheck)
            {
                CustomScript.TestState(CustomScript.CurrentStateName);
            }
            else
            {
                CustomScript.OnStateReset();
            }
        }
    }
    /// <summary>
    /// Changes only the script's state; it touches neither AllStates nor _currentStateObject.
    /// testCheck runs TestState instead of switching.
    /// </summary>
    public void SetState(string stateID, bool testCheck = false)
    {
        if (CustomScript != null)
        {
            if (testCheck)
            {
                CustomScript.TestState(stateID);
            }
            else
            {
                CustomScript.SetState(stateID, true);
            }
        }
    }
    /// <summary>
    /// Merges instead of replacing: a state with an existing name is reused and gains sprites, and
    /// new names get a new ObjectState appended to AllStates.
    /// </summary>
    public void ImportStatesFromScript()
    {
        if (CustomScript == null)
        {
            return;
        }
        foreach (KeyValuePair<string, GameCommands.CodeClass> kvp in CustomScript.States)
        {
            ObjectState newState = GetState(kvp.Key);
            if (newState == null)
            {
                newState = new ObjectState(kvp.Key);
                AllStates.Add(newState);
                Debug.Log("Adding state "+newState);
            }
            newState.ImportFromScript(kvp.Value);
        }
    }

    
    /// <summary>
    /// Filled by RecheckSprites. It holds sprites on this object's own branch only; sprites under a
    /// nested ScreenObject belong to that object.
    /// </summary>
    public List<Sprite> AllSprites = new List<Sprite>();
    /// <summary>
    /// Only the nearest nested ScreenObjects on each branch; deeper ones are listed in their own
    /// SubObjects.
    /// </summary>
    [HideInInspector]
    public List<ScreenObject> SubObjects = new List<ScreenObject>();

    /// <summary>
    /// Exact, case-sensitive name match that returns the first hit or null.
    /// </summary>
    public ScreenObject GetSubObjectByName(string name)
    {
        foreach (ScreenObject ch in SubObjects)
        {
            if (ch.name == name)
            {
                return ch;
            }
        }
        return null;
    }

    protected ScreenObject _master;
    protected ScreenMaster _screenMaster;
    /// <summary>
    /// Found lazily on this transform or an ancestor and cached; a null result is not cached, so
    /// the walk repeats on every access until a ScreenMaster is found.
    /// </summary>
    public ScreenMaster ScreenMaster
    {
        get
        {
            if (_screenMaster == null)
            {
                _screenMaster = GetMaster(transform);
            }
            return _screenMaster;
        }
    }
    /// <summary>
    /// Checks the given transform first, then recurses up through parents, and returns null at the
    /// root.
    /// </summary>
    protected ScreenMaster GetMaster(Transform tr)
    {
        ScreenMaster gom = tr.GetComponent<ScreenMaster>();
        if (gom != null)
        {
            return gom;
        }
        if (tr.parent == null)
        {
            return null;
        }
        return GetMaster(tr.parent);
    }
    [HideInInspector]
    public int _InteractionPriority;
    /// <summary>
    /// The setter pushes the value to every sprite and recursively through every sub-object, so the
    /// whole subtree ends up with one priority.
    /// </summary>
    public int InteractionPriority { 
        get
        {
            return _InteractionPriority;
        }
        set
        {
            _InteractionPriority = value;
            foreach (Sprite spr in AllSprites)
            {
                spr.InteractionPriority = value;
            }
            foreach (ScreenObject so in SubObjects)
            {
                so.InteractionPriority = value;
            }
        }
    }
    /// <summary>
    /// Average of the sprite centres, not the centre of their bounding box: sprites centred at
    /// (0,0,0) and (4,2,0) give (2,1,0). Sub-object sprites are not counted, and with no sprites
    /// the transform position is returned.
    /// </summary>
    public Vector3 Center
    {
        get
        {
            if (AllSprites.Count == 0)
            {
                return transform.position;
            }
            Vector3 center = Vector3.zero;
            for (int i = 0; i < AllSprites.Count; i++)
            {
                center += AllSprites[i].Center;
            }
            center /= (float)AllSprites.Count;
            return center;
        }
    }

    public string NameID;

    public string ScriptSetNameID;
	/// <summary>
	/// Localised text for ScriptSetNameID, or null when no ID is set.
	/// </summary>
	public virtual string ObjectName{
		get{
			if( string.IsNullOrEmpty(ScriptSetNameID) )
			{
				return null;
			}
			return TextBase.GetText( ScriptSetNameID );
		}
	}
    /// <summary>
    /// The prefix is joined to the hierarchy path from FullName.
    /// </summary>
    public virtual string DefaultNameID
    {
        get
        {
            return "SCENETEXT_" + FullName;
        }
    }
    public bool AutoCreateCollider;
    /// <summary>
    /// Set by OnEnable; Update calls GameMaster.ReportScreenObjectActive each frame until it
    /// returns true.
    /// </summary>
    protected bool RegisterMe = false;
    /// <summary>
    /// Nearest ancestor ScreenObject, excluding this one, cached once found. Unlike ParentObject, a
    /// ZoomView counts here.
    /// </summary>
    public ScreenObject Master
    {
        get
        {
            if (_master == null)
            {
                for (Transform tr = transform.parent; tr != null && _master == null; tr = tr.parent)
                {
                    _master = tr.GetComponent<ScreenObject>();
                }
            }
            return _master;
        }
    }
    /// <summary>
    /// Nearest ancestor ScreenObject, but null when that ancestor is a ZoomView; it is not cached.
    /// </summary>
    public ScreenObject ParentObject
    {
        get
        {
            for (Transform tr = transform.parent; tr != null; tr = tr.parent)
            {
                ScreenObject so = tr.GetComponent<ScreenObject>();
                if (so != null)
                {
                    if (so is ZoomView)
                    {
                        return null;
                    }
                    return so;
                }
            }
            return null;
        }
    }
    /// <summary>
    /// This object if it is a ZoomView, otherwise the nearest ancestor ZoomView, passing over any
    /// plain ScreenObjects in between.
    /// </summary>
    public ZoomView AssignedZoom
    {
        get
        {
            if (this as ZoomView != null)
            {
                return this as ZoomView;
            }
            for (Transform tr = transform.parent; tr != null; tr = tr.parent)
            {
                ZoomView zv = tr.GetComponent<ZoomView>();
                if (zv != null)
                {
                    return zv;
                }
            }
            return null;
        }
    }
    protected bool _isEnabled = true;
    /// <summary>
    /// fadeTimer holds the seconds left in the current fade; Update counts it down while either
    /// flag is set.
    /// </summary>
    protected bool fadingOut, fadingIn;
    protected float fadeTimer;
    protected bool disableOnFadeEnd;
    /// <summary>
    /// The getter reports false during a fade-out even though the GameObject is still active.
    /// Setting true during a fade-out reverses it: _isEnabled is forced false so FadeIn's guard
    /// passes, and the fade starts from fadeTimer/TimeToFade. For example, 0.05 s left of 0.2 gives
    /// from 0.25, and that fade-in lasts 0.05 s.
    /// </summary>
    public bool IsEnabled
    {
        get
        {
            if (fadingOut)
            {
                return false;
            }
            return _isEnabled;
        }
        set
        {
            _isEnabled = value;
            if (fadingOut && _isEnabled)
            {
                fadingOut = false;
                if (!fadingIn) // set on directly: FadeIn would see it enabled and leave the sprites fading out
                {
                    _isEnabled = false;
                    FadeIn(fadeTimer / TimeToFade, fadeTimer);
                    return;
                }
            }
            // Setting false deactivates the GameObject straight away with no fade; OnDisable then
            // reports it inactive.
            gameObject.SetActive(value);
            if (value)
            {
                OnScreenObjectEnabled();
            }
            
        }
    }
    public bool Hidden
    {
        get { return !IsEnabled; }
        set { IsEnabled = !value; }
    }
    /// <summary>
    /// Because IsEnabled is false during a fade-out, FadeIn can start in the middle of one.
    /// fadingIn is set before IsEnabled so the setter does not call FadeIn again; it only clears
    /// fadingOut and activates the object. A timeOverride of 0 means TimeToFade. Area sprites are
    /// skipped.
    /// </summary>
    public virtual void FadeIn(float from = 0, float timeOverride = 0)
    {
        if (IsEnabled)
        {
            return;
        }
        fadingIn = true;
        IsEnabled = true;
        if (timeOverride != 0f)
        {
            fadeTimer = timeOverride;
        }
        else
        {
            fadeTimer = TimeToFade;
        }
        foreach (Sprite sprite in AllSprites)
        {
            if(sprite.IsArea){continue;}
            sprite.GetFader().SetFade(from, 1, fadeTimer);
        }
        foreach (ScreenObject so in SubObjects)
        {
            if (so._isEnabled) // on with its parent: faded out with it, still enabled
            {
                so._isEnabled = false;
                // Clearing _isEnabled first lets the child pass its own IsEnabled guard, since it
                // is not fading out itself.
                so.FadeIn(from, fadeTimer);
            }
        }
        // Runs after the fades start, so the script can adjust sprites that have just been
        // activated.
        if (CustomScript != null)
        {
            CustomScript.OnStateReset();
        }
    }
    /// <summary>
    /// Returns if already disabled or already fading out. The object stays active until Update runs
    /// out fadeTimer. Sub-objects fade with disableOnEnd false, so they keep _isEnabled true and
    /// return with this object; as children, they still go inactive when this object is
    /// deactivated.
    /// </summary>
    public virtual void FadeOut(bool disableOnEnd = true)
    {
        if (!IsEnabled)
        {
            return;
        }
        disableOnFadeEnd = disableOnEnd;
        fadingOut = true;
        fadeTimer = TimeToFade;
        foreach (Sprite sprite in AllSprites)
        {
            if(sprite.IsArea){continue;}
            sprite.GetFader().SetFade(1, 0, TimeToFade);
        }
        foreach (ScreenObject so in SubObjects)
        {
            if (so.IsEnabled)
            {
                so.FadeOut(false);
            }
        }
    }
    public virtual bool HasClickable
    {
        get
        {
            Sprite found = GetClickable;
            return found != null ? true : false;
        }
    }
    /// <summary>
    /// First clickable sprite in AllSprites order, or null. Null entries are logged and skipped,
    /// and sub-object sprites are not searched.
    /// </summary>
    public Sprite GetClickable
    {
        get
        {
            foreach (Sprite spr in AllSprites)
            {
                if (spr == null)
                {
                    Debug.LogError(FullName + " contains a null sprite!", this);
                }
                else if (spr.IsClickable)
                {
                    return spr;
                }
            }
            return null;
        }
    }
	
	/// <summary>
	/// Computed on first read when empty; assigning a value overrides the computed name.
	/// </summary>
	public string SaveFileName{
		get{
			if( string.IsNullOrEmpty(_saveFileName) )
			{
				UpdateSaveFileName();
			}
			return _saveFileName;
		}
		set{
			_saveFileName = value;
		}
	}
    protected string _saveFileName;

    /// <summary>
    /// Order matters: the sprites must be collected before HasClickable can decide whether a
    /// covering collider is needed.
    /// </summary>
    protected virtual void Awake()
    {
        UpdateSaveFileName();
		myTrans = transform;
        RecheckSprites();
        if (AutoCreateCollider && !HasClickable)
        {
            CreateCollider();
            RecheckSprites();
        }
		if( (int)CursorType > 12 )
		{
			CursorType = MouseCursor.MouseCursorType.HandPicked;
		}
    }
    protected virtual void Start()
    {
        
    }
    /// <summary>
    /// Only disables when FadeOut asked for it; sub-objects faded by their parent stay enabled.
    /// </summary>
    protected virtual void OnFadeOutEnd()
    {
        if (disableOnFadeEnd)
        {
            IsEnabled = false;
        }
    }
    public GameCommands.CodeClass CustomScript;
    /// <summary>
    /// Runs in this order: registration retry, fade countdowns, then the state tick. When a
    /// fade-out ends, OnFadeOutEnd may deactivate the object, and Update then stops being called.
    /// </summary>
    protected virtual void Update()
    {
        if (RegisterMe)
        {
            RegisterMe = !GameMaster.ReportScreenObjectActive(this);
        }
        if (fadingIn)
        {
            fadeTimer -= Time.deltaTime;
            if (fadeTimer < 0f)
            {
                fadingIn = false;
            }
        }
        if (fadingOut)
        {
            fadeTimer -= Time.deltaTime;
            if (fadeTimer < 0f)
            {
                fadingOut = false;
                OnFadeOutEnd();
            }
        }
        if (_currentStateObject != null)
        {
            _currentStateObject.TimeTick(Time.deltaTime);
            if (_currentStateObject.DoTransition)
            {
                // The next state is set through CustomScript, like every other state change.
                SetState(_currentStateObject.NextState);
            }
        }
    }
    public virtual string FullName{
        get{
            return Utils.GetFullName(transform);
        }
    }
	
	/// <summary>
	/// For a path of Room\Door(Clone), this gives SCENE_Room_Door: the clone suffix is removed and
	/// backslashes become underscores.
	/// </summary>
	protected void UpdateSaveFileName(){
		string name = Utils.GetFullName(transform);
		name = name.Replace("(Clone)", string.Empty);
		name = "SCENE_"+name.Replace('\\','_');
		SaveFileName = name;
	}
    public virtual void OnMouseDrag(Sprite sprite, float x, float y)
    {
    }
    /// <summary>
    /// MouseHovering is set before OnMouseEnter fires and cleared only after OnMouseExit fires, so
    /// script handlers see it as true in both events.
    /// </summary>
    public virtual void OnMouseEnter(Sprite sprite, float x, float y)
    {
        MouseHovering = true;
        if (CustomScript != null)
        {
            CustomScript.FireEvent("OnMouseEnter");
        }
    }
    public virtual void OnMouseExit(float x, float y)
    {
        if (CustomScript != null)
        {
            CustomScript.FireEvent("OnMouseExit");
        }
        MouseHovering = false;
    }
    /// <summary>
    /// Every mouse-up is also treated as a click, after the OnMouseUp event fires.
    /// </summary>
    public virtual void OnMouseUp(Sprite sprite, float x, float y)
    {
        if (CustomScript != null)
        {
            CustomScript.FireEvent("OnMouseUp");
        }
        OnMouseClick(sprite, x, y);
    }
    public virtual void OnMouseDown(Sprite sprite, float x, float y)
    {
        if (CustomScript != null)
        {
            CustomScript.FireEvent("OnMouseDown");
        }
    }
    /// <summary>
    /// Takes the held item from GameMaster first, then from the HO screen when it is in Item state.
    /// Any held item routes to OnItemUse instead of OnClick.
    /// </summary>
    public virtual void OnMouseClick(Sprite sprite, float x, float y)
    {
        string heldItemID = GameMaster.HeldItemID;
        if (heldItemID == null)
        {
            HOScreen homaster = HOScreen.HOMaster;
            if (homaster != null && homaster.State == HOScreen.HOState.Item
                && homaster.HeldItem != null)
            {
                heldItemID = homaster.HeldItem.name;
            }
        }
        if (heldItemID == null)
        {
            if (CustomScript != null)
            {
                CustomScript.FireEvent("OnClick");
            }
        }
        else
        {
            OnItemUse(heldItemID);
        }
    }

    /// <summary>
    /// With saved data, a Disabled marker disables the object, and the script is restored from its
    /// Script node or reset when there is none. Without saved data, the OnCustomScreenReset hook
    /// runs before the script reset. The saved path does not re-enable an object that has no
    /// Disabled marker.
    /// </summary>
    public virtual void OnScreenReset()
    {
        XMLNode mine = GameMaster.GetSaveNodeForObject(this);
        if (mine != null)
        {
            if (mine.FindNode("Disabled") != null)
            {
                IsEnabled = false;
            }
            if (CustomScript != null)
            {
                XMLNode scriptNode = mine.FindNode("Script", false);
                if (scriptNode != null)
                {
                    CustomScript.OnLoadExecutionState(scriptNode);
                }
                else
                {
                    CustomScript.OnReset();
                }
            }
        }
        else
        {
            OnCustomScreenReset();
            if (CustomScript != null)
            {
                CustomScript.OnReset();
            }
        }
		
    }
    /// <summary>
    /// The script's OnLoadFinished gets the Script node, which may be null. OnStart always fires
    /// last, even when no save data exists.
    /// </summary>
    public virtual void OnScreenLoad()
    {
        XMLNode mine = GameMaster.GetSaveNodeForObject(this);
        if (mine != null)
        {
			if ( CustomScript != null )
			{
				XMLNode scriptNode = mine.FindNode("Script", false);
                CustomScript.OnLoadFinished(scriptNode);
			}
            OnCustomLoad(mine);
            
        }
        if (CustomScript != null)
        {
            CustomScript.FireEvent("OnStart");
        }
    }
    public virtual void OnCustomScreenReset()
    {
        
    }

    public virtual void OnCustomLoad(XMLNode objectNode)
    {
        
    }
    public virtual void OnCustomSave(XMLNode objectNode)
    {

    }
    public virtual bool DisabledForSave
    {
        get { return !IsEnabled; }
    }
    /// <summary>
    /// Removes any earlier node with this save name before building a new one. The node is added
    /// only if something was written, so an enabled object with no state, no script data and no
    /// custom data leaves nothing in the scene node.
    /// </summary>
    public void OnScreenSave(XMLNode sceneNode)
    {
		string sname = SaveFileName;
		if( string.IsNullOrEmpty(sname) )
		{
			Debug.LogError("Null save name for "+name,this);
		}
		sceneNode.DeleteNode(sname);
        XMLNode myNode = new XMLNode(sname);
        if (!string.IsNullOrEmpty(CurrentState))
        {
            myNode.AddString("CurrentState", CurrentState);
        }
        if (CustomScript != null)
        {
            myNode.DeleteNode("Script");
            XMLNode scriptNode = new XMLNode("Script");
            CustomScript.SaveExecutionState(scriptNode);
            // Empty script data is left out, so that the Script node's presence, not its contents,
            // decides between restore and reset in OnScreenReset.
            if (scriptNode.NodeCount > 0)
            {
                myNode.AddNode(scriptNode);
            }
        }
        if (DisabledForSave)
        {
            myNode.AddNode("Disabled");
        }
        OnCustomSave(myNode);
        if (myNode.NodeCount > 0)
        {
            sceneNode.AddNode(myNode);
        }
    }
    /// <summary>
    /// Recurses into sub-objects before resetting this object's own script. Null entries, such as
    /// destroyed children, are skipped.
    /// </summary>
    public virtual void OnScreenObjectEnabled()
    {
        foreach (ScreenObject so in SubObjects)
        {
            if (so == null)
            {
                continue;
            }
            so.OnScreenObjectEnabled();
        }
        if (CustomScript != null)
        {
            CustomScript.OnStateReset();
        }
    }

    public virtual bool HasItemUse
    {
        get { return CustomScript != null && CustomScript.HasEvent("OnItemUse",false,true); }
    }

    /// <summary>
    /// Fires OnItemUse with the item ID when the script handles it. Otherwise, whether there is no
    /// script or no handler, the wrong-item message shows and the held item is cleared; a warning
    /// is also logged when a script exists.
    /// </summary>
    public virtual void OnItemUse(string item)
    {
        if (CustomScript != null)
        {
            if (CustomScript.HasEvent("OnItemUse",false,true))
            {
                CustomScript.FireEvent("OnItemUse", item);
                return;
            }
            else
            {
                Debug.LogWarning("No On Item Use!");
            }
        }
		GameMaster.ShowBlackBar(TextBase.GetText("WRONGITEM"), null);
		GameMaster.Instance.ClearHeldItem(false);
    }
    /// <summary>
    /// An object flagged disabled is deactivated again at once, so activating its GameObject from
    /// outside cannot show it; an enabled one queues registration for Update.
    /// </summary>
    protected virtual void OnEnable()
    {
        if (!_isEnabled)
        {
            gameObject.SetActive(false);
        }
        else
        {
            RegisterMe = true;
        }
        
    }
    protected virtual void OnDisable()
    {
        GameMaster.ReportScreenObjectInactive(this);
    }
    /// <summary>
    /// Builds a clickable sprite covering the bounding rectangle of every sprite, at the smallest
    /// Depth. For rectangles spanning x 0..10, y 0..5 and x 5..20, y 2..10, it starts at (0,0) with
    /// width 20, and the height of 10 is passed negated.
    /// </summary>
    public void CreateCollider()
    {
        float xMin, xMax, yMin, yMax;
        xMin = yMin = float.MaxValue;
        xMax = yMax = float.MinValue;
        float depth = float.MaxValue;
        foreach (Sprite spr in AllSprites)
        {
            Rect r = spr.ScreenRectangle;
            xMin = Mathf.Min(xMin, r.xMin);
            yMin = Mathf.Min(yMin, r.yMin);
            xMax = Mathf.Max(xMax, r.xMax);
            yMax = Mathf.Max(yMax, r.yMax);
            depth = Mathf.Min(depth, spr.Depth);
        }
        Sprite cln = Sprite.CreateFromPackedTexture(null, new Vector3(xMin, yMin, depth), xMax - xMin, -(yMax - yMin));
        cln.name = "Collider";
        cln.IsClickable = true;
        cln.transform.parent = transform;
        RecheckSprites();
    }
    /// <summary>
    /// True when any sprite counts toward the screen rectangle; sub-objects are not checked.
    /// </summary>
    public bool HasArea
    {
        get
        {
            foreach (Sprite spr in AllSprites)
            {
                if (!spr.InvisibleForScreenRectangle)
                {
                    return true;
                }
            }
            return false;
        }
    }
    /// <summary>
    /// Unions the sprite rectangles that pass the filters, then each sub-object's GetArea with
    /// default flags (the filters are not passed down). When nothing contributes, it logs an error
    /// and returns an empty Rect.
    /// </summary>
    public Rect GetArea(bool ignoreInvisible = false, bool visualOnly = false, bool onlyCurrentlyVisible = false)
    {
		Rect result = new Rect();
        bool isFirst = true;
        foreach (Sprite spr in AllSprites)
        {
			if (spr.InvisibleForScreenRectangle && !ignoreInvisible)
            {
                continue;
            }
            if (spr.IsArea && visualOnly)
            {
                continue;
            }
            if (spr.Hidden && onlyCurrentlyVisible)
            {
                continue;
            }
            Rect nw = spr.ScreenRectangle;
            if (isFirst)
            {
                result = nw;
                isFirst = false;
            }
            else
            {
                result = Utils.RectangleUnion(result, nw);
            }
        }
        foreach (ScreenObject so in SubObjects)
        {
            if (!so.HasArea)
            {
                continue;
            }
            if (isFirst)
            {
                result = so.GetArea();
                isFirst = false;
            }
            else
            {
                result = Utils.RectangleUnion(result, so.GetArea());
            }
        }
        if (isFirst)
        {
            Debug.LogError("Area getting failed - no sprites in the object "+name,this);
        }
        return result;
    }
    /// <summary>
    /// Clearing first lets the walk be repeated after children change without piling up duplicates.
    /// </summary>
    public void RecheckSprites()
    {
        AllSprites.Clear();
        SubObjects.Clear();
        RecheckSprites(transform);
    }
    public void Recenter()
    {
        Utils.SetPivot(transform, Center);
    }
    /// <summary>
    /// Stops at a nested ScreenObject and has it rebuild its own lists, so its sprites stay out of
    /// this object's AllSprites. Sprites on this object's own transform are included.
    /// </summary>
    protected void RecheckSprites(Transform tr)
    {
        ScreenObject so = tr.GetComponent<ScreenObject>();
        if (so != null && so != this)
        {
            SubObjects.Add(so);
            so.RecheckSprites();
            return;
        }
        Sprite[] list = tr.GetComponents<Sprite>();
        if (list != null && list.Length > 0)
        {
            AllSprites.AddRange(list);
        }
        foreach (Transform ch in tr)
        {
            RecheckSprites(ch);
        }
    }
    /// <summary>
    /// Finds the only sprite with that name... if many, it will find a first one
    /// </summary>
    /// <param name="name">Expected name of a sprite</param>
    /// <returns>Found sprite, or null</returns>
    public Sprite GetSprite(string name, bool regExpression = false)
    {
        // Regex mode is case-insensitive and IsMatch matches anywhere in the name unless the
        // pattern is anchored; plain mode needs an exact, case-sensitive match.
        Regex rx = null;
        if (regExpression)
        {
            rx = new Regex(name, RegexOptions.IgnoreCase);
        }
        foreach (Sprite spr in AllSprites)
        {
            if (rx != null)
            {
                if (rx.IsMatch(spr.name))
                {
                    return spr;
                }
            }
            else if (spr.name == name)
            {
                return spr;
            }
        }
        return null;
    }
    /// <summary>
    /// Finds all sprites with that name
    /// </summary>
    /// <param name="name">Expected name of a sprite</param>
    /// <returns>Found sprites, or an empty list</returns>
    public List<Sprite> GetAllSprites(string name, bool regExpression = false)
    {
        List<Sprite> found = new List<Sprite>();
        Regex rx = null;
        if (regExpression)
        {
            rx = new Regex(name, RegexOptions.IgnoreCase);
        }
        foreach (Sprite spr in AllSprites)
        {
            if (rx != null)
            {
                if (rx.IsMatch(spr.name))
                {
                    found.Add(spr);
                }
            }
            else if (spr.name == name)
            {
                found.Add(spr);
            }
        }
        return found;
    }
    public ScreenObject GetSubobject(string name, bool regExpression = false)
    {
        Regex rx = null;
        if (regExpression)
        {
            rx = new Regex(name, RegexOptions.IgnoreCase);
        }
        foreach (ScreenObject so in SubObjects)
        {
            if (rx != null)
            {
                if (rx.IsMatch(so.name))
                {
                    return so;
                }
            }
            else if (so.name == name)
            {
                return so;
            }
        }
        return null;
    }
    /// <summary>
    /// Unity calls this in the editor when the component is added or reset, so the lists are filled
    /// without entering play mode.
    /// </summary>
    protected virtual void Reset()
    {
        RecheckSprites();
    }
    public float GetMaxDepth()
    {
        return GetMaxDepth(transform);
    }
    /// <summary>
    /// Takes the largest world z over every sprite in the whole subtree, including those under
    /// nested ScreenObjects, and returns float.MinValue when there are none. It reads transform z,
    /// not the Depth value used by CreateCollider.
    /// </summary>
    protected float GetMaxDepth(Transform tr)
    {
        float found = float.MinValue;
        Sprite[] sprites = tr.GetComponents<Sprite>();
        foreach (Sprite spr in sprites)
        {
            float depth = spr.transform.position.z;
            if (depth > found)
            {
                found = depth;
            }
        }
        foreach (Transform t in tr)
        {
            float newDepth = GetMaxDepth(t);
            if (newDepth > found)
            {
                found = newDepth;
            }
        }
        return found;
    }
}
