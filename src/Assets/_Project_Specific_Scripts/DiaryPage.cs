/*
 * Diary view that shows two GameMaster diary entries per spread, each with page text and an atlas
 * image, plus prev, next and close buttons. Its static members act on _instance, which is set in
 * Start; before that they do nothing. The CurrentPage setter clamps to the last spread and then
 * redraws. UpdateTexts redraws only while the view is enabled, so Show enables the view before
 * refreshing. Entry images are child sprites that are destroyed and recreated on every redraw.
 */
using UnityEngine;

public class DiaryPage : ScreenObject 
{
    protected static DiaryPage _instance = null;
    
    public TextureAtlas ImageAtlas;
    public Transform Image1Pos;
    public Transform Image2Pos;
    
    public ScreenText page1;
    public ScreenText page2;
    
    public AudioClip CloseSound;
    
    protected Sprite image1;
    protected Sprite image2;
    
    protected Vector3 basePos1;
    protected Vector3 basePos2;
    
    protected ScreenButton LeftButton;
    protected ScreenButton RightButton;
    
    public static bool IsActive
    {
        get 
        { 
            // Reads false when no instance exists.
            return _instance != null ? _instance.IsEnabled : false;
        }
    }
    
    public static void Show()
    {
        if (_instance != null)
        {
            _instance.IsEnabled = true;
            // IsEnabled must be true first, or UpdateTexts returns early.
            _instance.UpdateTexts();
        }
    }
    
    public static void Close(bool withSounds = true)
    {
        if (_instance != null)
        {
            if (withSounds)
                SoundManager.PlaySound(_instance.CloseSound);
            _instance.IsEnabled = false;
        }
    }
    
    protected static int currentPage = 0;
    public static int CurrentPage 
    {
        get { return currentPage; }
        set
        {
            // Two entries per page: with 5 entries, (5-1)/2 = 2, so pages run 0 to 2 and page 2
            // holds entries 4 and 5. With 0 entries, integer division truncates (-1)/2 to 0.
            int maxPage = (GameMaster.Instance.Diary.Count - 1) / 2;
            if (maxPage < 0)
                maxPage = 0;
            
            value = Mathf.Clamp(value, 0, maxPage);
            currentPage = value;
            
            if (_instance != null)
            {
                _instance.UpdateTexts();
            }
        }
    }
    
    public static void ToLastPage()
    {
        // Count always overshoots, and the clamp in the setter lands it on the last page.
        CurrentPage = GameMaster.Instance.Diary.Count;
    }
    
    protected Sprite CreateJournalImage(Transform pos, DiaryEntry diaryEntry)
    {
        // The atlas key is the atlas name, "//", then the entry ID; a null entry or a missing
        // texture gives no image.
        PackedTexture tex = diaryEntry != null ? ImageAtlas.FindByName(ImageAtlas.name + "//" + diaryEntry.ID) : null;
        if (tex == null)
            return null;
        
        // The corner sits half the texture width left of the anchor and one full height above it,
        // so the image is horizontally centered on the anchor.
        Vector3 corner = pos.position + new Vector3(-tex.Width * 0.5f, tex.Height, 0);
        Sprite sp = Sprite.CreateFromPackedTexture(tex, corner, tex.Width, tex.Height);
        // Parented to the anchor and put on the HUD layer.
        sp.transform.parent = pos;
        sp.gameObject.layer = LayerMask.NameToLayer("HUD");
        
        return sp;
    }
    
    protected void UpdateTexts()
    {
        if (!IsEnabled)
            return;
        
        // Old images are destroyed before new ones are built, so they don't pile up.
        if (image1 != null) Destroy(image1.gameObject);
        if (image2 != null) Destroy(image2.gameObject);
        
        DiaryEntry entry;
        
        // Page p shows entries 2p and 2p+1; a null entry gives null text and no image.
        entry = GameMaster.Instance.Diary[currentPage * 2];
        string text = entry != null ? entry.Description : null;
        
        page1.Text = text;
        image1 = CreateJournalImage(Image1Pos, entry);
        
        entry = GameMaster.Instance.Diary[currentPage * 2 + 1];
        text = entry != null ? entry.Description : null;
        page2.Text = text;
        image2 = CreateJournalImage(Image2Pos, entry);
        
        int maxPage = (GameMaster.Instance.Diary.Count - 1) / 2;
        
        // Left is active on any page after the first, and right is active until the last page.
        LeftButton.ButtonActive = currentPage > 0;
        RightButton.ButtonActive = currentPage < maxPage;
    }
    
    protected void PrevPage()
    {
        CurrentPage--;
    }
    
    protected void NextPage()
    {
        CurrentPage++;
    }
    
    protected override void Start()
    {
        base.Start();
        _instance = this;
        
        basePos1 = Image1Pos.position;
        basePos2 = Image2Pos.position;
        
        ScreenButton b;
        
        b = GetSubobject("button_pageclose", false) as ScreenButton;
        // Close plays the close sound by default.
        b.UserClick = delegate { Close(); };
        
        b = GetSubobject("button_pageleft", false) as ScreenButton;
        b.UserClick = delegate { PrevPage(); };
        LeftButton = b;
        
        b = GetSubobject("button_pageright", false) as ScreenButton;
        b.UserClick = delegate { NextPage(); };
        RightButton = b;
        
        // Starts closed without sound and set to the last page; UpdateTexts returns early until
        // Show enables the view.
        Close(false);
        ToLastPage();
    }
}
