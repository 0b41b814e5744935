/*
 * Keeps a static list of player profiles read from save_*.xml files in Unity's persistent data
 * folder, tracks the current one by index, and remembers the last selected profile ID in a small
 * text file. Initialize must run first: it loads each save file's Profile node, then restores the
 * remembered profile or falls back to the first one or a newly created one. Setting
 * CurrentProfileIndex to a valid index writes the last-profile file and then calls
 * GameMaster.ProfileChangedCallback. UpdateSaveFile copies the current profile's ID and Name into
 * a save tree built by its caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;


public class ProfileManager
{


    #region structs
    public class PlayerProfile
    {
        public string ID;
        public string Name;

        public PlayerProfile() : this("uknown", "unknown")
        { }

        public PlayerProfile(string id, string name)
        {
            this.ID = id;
            this.Name = name;
        }

        #region properties
        public string SaveFileName
        {
            // The path is built from the ID, so ID "bob" gives persistentDataPath +
            // "/save_bob.xml", which matches the pattern Initialize searches for.
            get { return Application.persistentDataPath + "/save_" + ID + ".xml"; }
        }
        #endregion
    }
    #endregion structs

    #region fields
    protected static List<PlayerProfile> Profiles = new List<PlayerProfile>();
    /// <summary>
    /// The value stays 0 while the list is empty, because the index setter rejects every value
    /// then.
    /// </summary>
    protected static int _currentIndex = 0;
    #endregion fields

    #region properties
    public static string CurrentProfileName
    {
        get 
        {
            // Only emptiness is checked here, because the setter keeps the index inside the list.
            if (Profiles.Count == 0)
                return "no player";
            return Profiles[CurrentProfileIndex].Name;
        }
    }

    protected static PlayerProfile CurrentProfile
    {
        get 
        {
            if (CurrentProfileIndex < 0 || CurrentProfileIndex >= Profiles.Count)
                return null;
            return Profiles[CurrentProfileIndex];
        }
    }

    public static string CurrentProfileID
    {
        get 
        {
            if (Profiles.Count == 0)
                return null;

            return Profiles[CurrentProfileIndex].ID;
        }
        // The profile is found by ID. If no ID matches, index 0 is selected instead, and that also
        // fails with a logged error when the list is empty.
        protected set
        {
            //search index
            for (int i = 0; i < Profiles.Count; ++i)
            {
                if (Profiles[i].ID == value)
                {
                    CurrentProfileIndex = i;
                    return;
                }
            }

            Debug.Log("Profile change to " + value + " has failed!");
            CurrentProfileIndex = 0;
        }
    }

    public static string CurrentProfileSaveFile
    {
        get
        {
            PlayerProfile prof = CurrentProfile;
            if (prof == null)
                return null;
            return prof.SaveFileName;
        }
    }

    public static int CurrentProfileIndex
    {
        get { return _currentIndex; }
        set
        {
            // When the list is empty, every value is rejected, including 0.
            if (value < 0 || value >= ProfileCount)
            {
                Debug.LogError("Profile index invalid!");
                return;
            }
            _currentIndex = value;

            //basic check for last accessed profile
            string curprofile = CurrentProfileID;
            // Reading CurrentProfileID after the assignment means the file records the ID that was
            // just selected.
            if (curprofile != null)
                LastProfile = curprofile;

            // The callback runs after the index and the last-profile file are updated, even when
            // the index is unchanged.
            GameMaster.ProfileChangedCallback();
        }
    }


    protected static string LastProfileSaveFile
    {
        get { return Application.persistentDataPath + "/lastprofile.dat"; }
    }

    protected static string LastProfile
    {
        get
        {
            try
            {
                // Any read failure, including a missing file, gives "???", which Initialize treats
                // as no remembered profile.
                string value = System.IO.File.ReadAllText(LastProfileSaveFile);
                if (string.IsNullOrEmpty(value))
                    return "???";
                return value;
            }
            catch
            {
                return "???";
            }
        }
        set
        {
            if (string.IsNullOrEmpty(value))
            {
                Debug.LogWarning("Can't save null last profile!");
                return;
            }
            try
            {
                // The whole file is overwritten with the ID. Failures are only logged.
                System.IO.File.WriteAllText(LastProfileSaveFile, value);
            }
            catch (System.Exception ex)
            {
                Debug.LogError("Last profile saving failed: " + ex.Message);
            }
        }
    }

    public static int ProfileCount
    {
        get { return Profiles.Count; }
    }
    #endregion properties

    #region Methods
    public static string[] GetProfileNames()
    {
        // Names come back in list order, which matches the indices used by CurrentProfileIndex,
        // ProfileName and DeleteProfile.
        string[] nams = new string[Profiles.Count];
        for (int i = 0; i < nams.Length; ++i)
            nams[i] = Profiles[i].Name;

        return nams;
    }

    public static string ProfileName(int index)
    {
        // There is no bounds check, so an out-of-range index makes List throw
        // ArgumentOutOfRangeException.
        return Profiles[index].Name;
    }

    protected static PlayerProfile TryLoadProfile(string filepath)
    {
        // A save must have an ICARUSSAVEDGAME node holding a Profile node. A missing Name or ID is
        // replaced with a default rather than rejecting the file.
        XMLNode node = TinyXmlReader.ReadDocumentFromFile(filepath);
        if (node == null)
        {
            Debug.LogError(filepath + " is not valid XML file!");
            return null;
        }
        node = node.FindNode("ICARUSSAVEDGAME");
        if (node == null)
        {
            Debug.LogError(filepath + " is corrupted!");
            return null;
        }

        node = node.FindNode("Profile");
        if (node == null)
        {
            Debug.LogError("Save file doesn't contain profile!");
            return null;
        }
        string name = node.FindValue("Name");
        if (string.IsNullOrEmpty(name))
            name = "???";
        string id = node.FindValue("ID");
        if (string.IsNullOrEmpty(id))
            id = "uknown";

        return new PlayerProfile(id, name);
    }
    #endregion methods

    #region Management
    public static bool HasValidProfile
    {
        get { return Profiles.Count != 0; }
    }

    public static void Initialize()
    {
        //search for saved games
        string[] files = System.IO.Directory.GetFiles(Application.persistentDataPath, "save_*.xml");
        // Files are added in the order Directory.GetFiles returns them, and that order sets each
        // profile's index. Files that fail to load are skipped.
        foreach (string s in files)
        {
            PlayerProfile prof = TryLoadProfile(s);
            if (prof != null)
                Profiles.Add(prof);

        }

        string prefdprofile = LastProfile;
        // With no remembered ID, the first loaded profile is selected, or a profile is created and
        // made current.
        if (prefdprofile == "???")
        {
            if (HasValidProfile)
            {
                Debug.Log("no profile saved, setting zero!");
                CurrentProfileIndex = 0;
            }
            else
                CreateProfile("Amanda");
        }
        else
        {
            // On a miss the setter already falls back to index 0, so CurrentProfile is null below
            // when no profiles were loaded.
            CurrentProfileID = prefdprofile;

            if (CurrentProfile == null)
            {
                if (HasValidProfile)
                {
                    Debug.Log("setting first profile as saved profile failed");
                    CurrentProfileIndex = 0;
                }
                else
                    CreateProfile("Amanda");
            }
        }
    }

    public static void UpdateSaveFile(XMLNode mainSaveNode)
    {
        PlayerProfile prof = CurrentProfile;
        if (prof == null)
        {
            Debug.LogError("can't update save, null profile!");
            return;
        }

        // FindOrCreateNode returns an existing Profile node if there is one, and its ID and Name
        // contents are overwritten.
        XMLNode profnode = mainSaveNode.FindOrCreateNode("Profile");

        profnode.FindOrCreateNode("ID").Content = prof.ID;
        profnode.FindOrCreateNode("Name").Content = prof.Name;
    }

    public static bool ProfileExists(string name)
    {
        // A name counts as taken when it matches a stored name or when its alphanumeric ID matches
        // a stored ID. Two different names that reduce to the same ID therefore clash.
        string id = Utils.StringToAlphaNumeric(name, false);
        foreach (PlayerProfile prof in Profiles)
        {
            //check ID first
            if (prof.ID == id)
                return true;

            //and name
            if (prof.Name == name)
                return true;
        }

        return false;
    }

    public static void CreateProfile(string name)
    {

        if (ProfileExists(name))
        {
            Debug.LogWarning("Profile with name " + name + " already exists, ignoring");
            return;
        }

        // The ID is derived the same way as in ProfileExists, so it also sets the profile's save
        // file name.
        string id = Utils.StringToAlphaNumeric(name, false);

        PlayerProfile prot = new PlayerProfile(id, name);
        Profiles.Add(prot);
        Debug.Log("Creating new profile " + name);
        // The new profile becomes current, which writes the last-profile file and fires the change
        // callback.
        CurrentProfileIndex = Profiles.Count - 1;
    }

    public static void DeleteProfile(int index)
    {
        if (index < 0 || index >= ProfileCount) //can't delete virtual profile, already not created file
            return;
        //delete save file
        PlayerProfile prot = Profiles[index];

        try
        {
            // The file is deleted first. A failure is logged, and the profile is still removed
            // from the list.
            System.IO.File.Delete(prot.SaveFileName);
        }
        catch (System.Exception ex)
        {
            Debug.LogError("Can't delete " + prot.SaveFileName + " : " + ex.Message);
        }

        //remove from list
        Profiles.RemoveAt(index);

        //change current profile if it is the same as target
        if (CurrentProfileIndex == index)
            CurrentProfileIndex = 0;

        // Removing the entry shifts later entries down by one. Decrementing the field directly
        // keeps the same profile current without firing the callback again. For example, if the
        // current index is 3 and index 1 is deleted, the current index becomes 2.
        if (CurrentProfileIndex > index) //redirect down
            --_currentIndex;

    }

    #endregion management
}
