/*
 * Keeps the player's progress in memory, answers progress questions from it and writes it to disk
 * and the Steam cloud. Load reads a local JSON file and a cloud copy, keeps the newer one, then
 * repairs missing sections and short arrays before any other method reads it. Most queries go
 * through currentSaveData and the profile chosen by SetSaveProfile, so Load (or a method that
 * calls it) must run before them. Updates change only memory; Save serializes the whole object on
 * a background thread. Nintendo Switch members mount and read a separate binary save.
 */
using Newtonsoft.Json;
using nn.fs;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Threading;
using UnityEngine;
using File = System.IO.File;

public class SaveSystem
{
    /// <summary>
    /// Save stamps version 1 and ValidateSaveData rejects anything higher, so the two match this
    /// value.
    /// </summary>
    private const int CurrentSaveVersion = 1;

    private const int SaveProfileCount = 3;

    private const string SteamCloudFileName = "cloudsave.sav";

    private readonly object saveLock = new object();

    /// <summary>
    /// Null until Load runs; Loaded tests exactly this, and most members below throw while it is
    /// null.
    /// </summary>
    private SaveData currentSaveData;

    /// <summary>
    /// Index into SaveProfiles; it must be 0 to 2, because profile accessors index the
    /// three-element array with it.
    /// </summary>
    private int currentSaveProfile;

    private TimeTrialTimes timeTrialTimes;

    public static SaveSystem Instance
    {
        get
        {
            return LifetimeManager.Instance.GetService<SaveSystem>(LifetimeManager.Scope.Persistent);
        }
    }

    /// <summary>
    /// Throws ArgumentException when the current scene name is not a main-level name such as "1.4".
    /// </summary>
    public static int CurrentLevelIndex
    {
        get
        {
            return Instance.GetLevelIndex(SceneUtilities.CurrentSceneName);
        }
    }

    public static int CurrentMiniLevelIndex
    {
        get
        {
            return Instance.GetMiniLevelIndex(SceneUtilities.CurrentSceneName);
        }
    }

    /// <summary>
    /// Clamps progress into world one's range: CompleteLevelIndex 14 gives 9.
    /// </summary>
    public int CurrentWorld1LevelIndex
    {
        get
        {
            return Mathf.Min(CompleteLevelIndex, 9);
        }
    }

    /// <summary>
    /// Shifts progress into world two's local range and clamps it to 0..7: CompleteLevelIndex 13
    /// gives 3, and 5 gives 0.
    /// </summary>
    public int CurrentWorld2LevelIndex
    {
        get
        {
            return Mathf.Min(7, Mathf.Max(0, CompleteLevelIndex - 10));
        }
    }

    /// <summary>
    /// Shifts by 18 and clamps to 0..9: CompleteLevelIndex 25 gives 7.
    /// </summary>
    public int CurrentWorld3LevelIndex
    {
        get
        {
            return Mathf.Min(9, Mathf.Max(0, CompleteLevelIndex - 18));
        }
    }

    /// <summary>
    /// A world counts as complete once progress reaches the first level of the next world.
    /// </summary>
    public bool World1Complete
    {
        get
        {
            return World2Reached;
        }
    }

    public bool World2Complete
    {
        get
        {
            return World3Reached;
        }
    }

    public bool World3Complete
    {
        get
        {
            return LevelsComplete;
        }
    }

    public bool World2Reached
    {
        get
        {
            return CompleteLevelIndex >= 10;
        }
    }

    public bool World3Reached
    {
        get
        {
            return CompleteLevelIndex >= 18;
        }
    }

    /// <summary>
    /// Number of main levels finished in order, which is also the index of the next level to play.
    /// </summary>
    public int CompleteLevelIndex
    {
        get
        {
            return currentSaveData.SaveProfiles[currentSaveProfile].CurrentLevel;
        }
    }

    public bool LevelsComplete
    {
        get
        {
            // True once all 28 main levels (indices 0..27) are finished.
            return CompleteLevelIndex >= 28;
        }
    }

    public int TotalSeedsCollected
    {
        get
        {
            return currentSaveData.SaveProfiles[currentSaveProfile].LevelData.Sum((SaveLevelData l) => l.SecretsCollected);
        }
    }

    public int TotalWorld1SeedsCollected
    {
        get
        {
            // Take(9) covers levels 0..8, the same levels that unlock world one's mini levels in
            // MiniLevelUnlocked.
            return (from l in currentSaveData.SaveProfiles[currentSaveProfile].LevelData.Take(9)
                    select l.SecretsCollected).Sum();
        }
    }

    public int TotalWorld2SeedsCollected
    {
        get
        {
            // Skip(10).Take(7) covers levels 10..16, the levels tied to mini levels 9..15.
            return (from l in currentSaveData.SaveProfiles[currentSaveProfile].LevelData.Skip(10).Take(7)
                    select l.SecretsCollected).Sum();
        }
    }

    public int TotalWorld3SeedsCollected
    {
        get
        {
            // Skip(18).Take(9) covers levels 18..26, the levels tied to mini levels 16..24.
            return (from l in currentSaveData.SaveProfiles[currentSaveProfile].LevelData.Skip(18).Take(9)
                    select l.SecretsCollected).Sum();
        }
    }

    public bool AllSeedsCollected
    {
        get
        {
            // Every one of the 28 entries must hold exactly 3 seeds, including the last level of
            // each world.
            return currentSaveData.SaveProfiles[currentSaveProfile].LevelData.All((SaveLevelData l) => l.SecretsCollected == 3);
        }
    }

    public bool AllWorldOneSeedsCollected
    {
        get
        {
            // 27 is 9 levels times 3 seeds; world two's 21 below is 7 levels times 3.
            return TotalWorld1SeedsCollected == 27;
        }
    }

    public bool AllWorldTwoSeedsCollected
    {
        get
        {
            return TotalWorld2SeedsCollected == 21;
        }
    }

    public bool AllWorldThreeSeedsCollected
    {
        get
        {
            return TotalWorld3SeedsCollected == 27;
        }
    }

    public bool ShownWorld1TimeTrialUnlock
    {
        get
        {
            return currentSaveData.SaveProfiles[currentSaveProfile].ShownWorld1TimeTrialUnlock;
        }
    }

    public bool ShownWorld2TimeTrialUnlock
    {
        get
        {
            return currentSaveData.SaveProfiles[currentSaveProfile].ShownWorld2TimeTrialUnlock;
        }
    }

    public bool ShownWorld3TimeTrialUnlock
    {
        get
        {
            return currentSaveData.SaveProfiles[currentSaveProfile].ShownWorld3TimeTrialUnlock;
        }
    }

    public string CurrentWorldName
    {
        get
        {
            // Tries the main-level format first, then the mini-level format; any other scene, such
            // as a menu, falls through to "End Islands".
            if (ValidLevelIndex(SceneUtilities.CurrentSceneName))
            {
                int levelIndex = GetLevelIndex(SceneUtilities.CurrentSceneName);
                if (levelIndex >= 10)
                {
                    if (levelIndex >= 18)
                    {
                        return "World Three";
                    }
                    return "World Two";
                }
                return "World One";
            }
            if (ValidMiniLevelIndex(SceneUtilities.CurrentSceneName))
            {
                // Mini indices 0..8 are world one, 9..15 world two and 16 upward world three.
                if (GetMiniLevelIndex(SceneUtilities.CurrentSceneName) >= 9)
                {
                    if (GetMiniLevelIndex(SceneUtilities.CurrentSceneName) >= 16)
                    {
                        return "World Three Mini levels";
                    }
                    return "World Two Mini levels";
                }
                return "World One Mini levels";
            }
            return "End Islands";
        }
    }

    public ColorBlindMode ColourBlindMode
    {
        get
        {
            // Reading through a null currentSaveData throws, which is caught here, so before Load
            // this returns None; the setter has no such guard.
            try
            {
                return currentSaveData.ColourBlindMode;
            }
            catch
            {
                return ColorBlindMode.None;
            }
        }
        set
        {
            currentSaveData.ColourBlindMode = value;
        }
    }

    public SwitchRemapping SwitchRemap
    {
        // Returns the live object, so changes made through it are saved with the rest of the data.
        get
        {
            return currentSaveData.SwitchRemapping;
        }
    }

    public SaveAnalyticsData AnalyticsData
    {
        get
        {
            return currentSaveData.Analytics;
        }
    }

    public bool Loaded
    {
        get
        {
            return currentSaveData != null;
        }
    }

    private string SavePath
    {
        get
        {
            return Application.persistentDataPath + "/save.sav";
        }
    }

    private string SwitchSavePath
    {
        get
        {
            // Resolves only after MountSwitchSaveSystem has mounted the save area under
            // SwitchMountName.
            return SwitchMountName + ":/save.dat";
        }
    }

    public string SwitchMountName
    {
        get {
			return "puttypals";
		}
    }

    private string FolderPath
    {
        get
        {
            return Application.persistentDataPath;
        }
    }

    /// <summary>
    /// Progress only moves forward: passing 5 when CurrentLevel is 7 leaves 7. Nothing is written
    /// to disk until Save runs.
    /// </summary>
    public void UpdateCurrentLevel(int newLevel)
    {
        if (!Loaded)
        {
            Load();
        }
        if (currentSaveData.SaveProfiles[currentSaveProfile].CurrentLevel < newLevel)
        {
            currentSaveData.SaveProfiles[currentSaveProfile].CurrentLevel = newLevel;
        }
    }

    /// <summary>
    /// Merges a run into the stored record and keeps the best of each value. Old secrets 2 and new
    /// 1 keep 2; old time 40 and new 35 keep 35. A null time-trial time keeps the old one. Stored
    /// times start at float.MaxValue, so the first real time always wins.
    /// </summary>
    public void UpdateLevelData(int levelIndex, int secretsCollected, float completionTime, float? timetrialCompleteTime)
    {
        if (!Loaded)
        {
            Load();
        }
        SaveLevelData old = currentSaveData.SaveProfiles[currentSaveProfile].LevelData[levelIndex];
        // The entry is replaced with a new object rather than edited in place.
        currentSaveData.SaveProfiles[currentSaveProfile].LevelData[levelIndex] = new SaveLevelData
        {
            SecretsCollected = Mathf.Max(secretsCollected, old.SecretsCollected),
            CompletionTime = Mathf.Min(completionTime, old.CompletionTime),
            TimeTrialCompleteTime = (!timetrialCompleteTime.HasValue) ? old.TimeTrialCompleteTime : Mathf.Min(timetrialCompleteTime.GetValueOrDefault(), old.TimeTrialCompleteTime)
        };
        currentSaveData.SaveProfiles[currentSaveProfile].LastSaveDate = DateTime.UtcNow;
    }

    /// <summary>
    /// Any world value other than World1 or World2 sets the world three flag.
    /// </summary>
    public void SetTimeTrialUnlockedShown(World world)
    {
        if (world == World.World1)
        {
            currentSaveData.SaveProfiles[currentSaveProfile].ShownWorld1TimeTrialUnlock = true;
        }
        else if (world == World.World2)
        {
            currentSaveData.SaveProfiles[currentSaveProfile].ShownWorld2TimeTrialUnlock = true;
        }
        else
        {
            currentSaveData.SaveProfiles[currentSaveProfile].ShownWorld3TimeTrialUnlock = true;
        }
    }

    /// <summary>
    /// Counts the levels in a world whose time-trial medal is the requested one or ranks above it
    /// in the enum's order.
    /// </summary>
    public int GetWorldTotalMedalCount(World world, TimeTrialTimes.TimeTrialMedal medal)
    {
        SaveProfile profile = currentSaveData.SaveProfiles[currentSaveProfile];
        IEnumerable<SaveLevelData> lvlData;
        // World one reads levels 0..9, world two 10..17 and world three 18 to the end, so each
        // world's last level is included here, unlike the seed totals.
        if (world == World.World1)
        {
            lvlData = profile.LevelData.Take(10);
        }
        else if (world == World.World2)
        {
            lvlData = profile.LevelData.Skip(10).Take(8);
        }
        else
        {
            lvlData = profile.LevelData.Skip(18);
        }
        int medalCount = 0;
        // Tracks the absolute level index for GetMedal, because lvlData is a slice that starts at
        // 0, 10 or 18.
        int lvlIndex = 0;
        if (world == World.World2)
        {
            lvlIndex = 10;
        }
        else if (world == World.World3)
        {
            lvlIndex = 18;
        }
        foreach (SaveLevelData level in lvlData)
        {
            TimeTrialTimes.TimeTrialMedal lvlMedal = TimeTrialTimes.Instance.GetMedal(lvlIndex, level.TimeTrialCompleteTime);
            lvlIndex++;
            if (lvlMedal >= medal)
            {
                medalCount++;
            }
        }
        return medalCount;
    }

    /// <summary>
    /// Maps "world.level" scene names to a 0-based index. "1.1" gives 0, "2.3" gives 12 and "3.4"
    /// gives 21. Any parse or format failure becomes an ArgumentException.
    /// </summary>
    public int GetLevelIndex(string sceneName)
    {
        try
        {
            int index;
            // The general formula would give 9 + 10 = 19 for this name, which lies in world
            // three's range, so it is pinned to 17, world two's last slot.
            if (sceneName == "2.10")
            {
                index = 17;
            }
            else
            {
                string[] workings = sceneName.Split('.');
                int worldNum = int.Parse(workings[0]);
                int levelNum = int.Parse(workings[1]);
                if (worldNum != 1 && worldNum != 2 && worldNum != 3)
                {
                    throw new ArgumentException("Invalid world number");
                }
                index = (levelNum - 1) + ((worldNum != 2) ? ((worldNum == 3) ? 18 : 0) : 10);
            }
            return index;
        }
        catch
        {
            throw new ArgumentException("Invalid scene name for GetLevelIndex: " + sceneName);
        }
    }

    /// <summary>
    /// Accepts names ending in "Mini Level" whose first three characters are "world.level". "2.3
    /// Mini Level" gives 2 + 9 = 11, and world three adds 16, so the indices run 0..24.
    /// </summary>
    public int GetMiniLevelIndex(string sceneName)
    {
        try
        {
            if (!sceneName.EndsWith("Mini Level"))
            {
                throw new ArgumentException();
            }
            // Only single-digit world and level numbers fit in these three characters. From here
            // on, any error message shows the shortened name.
            sceneName = sceneName.Substring(0, 3);
            string[] workings = sceneName.Split('.');
            int worldNum = int.Parse(workings[0]);
            int levelNum = int.Parse(workings[1]);
            if (worldNum != 1 && worldNum != 2 && worldNum != 3)
            {
                throw new ArgumentException("Invalid world number");
            }
            return (levelNum - 1) + ((worldNum != 2) ? ((worldNum == 3) ? 16 : 0) : 9);
        }
        catch
        {
            throw new ArgumentException("Invalid scene name for GetLevelIndex: " + sceneName);
        }
    }

    /// <summary>
    /// Uses the exception as the test, so any name GetLevelIndex rejects returns false.
    /// </summary>
    public bool ValidLevelIndex(string sceneName)
    {
        try
        {
            GetLevelIndex(sceneName);
            return true;
        }
        catch
        {
            return false;
        }
    }

    public bool ValidMiniLevelIndex(string sceneName)
    {
        try
        {
            GetMiniLevelIndex(sceneName);
            return true;
        }
        catch
        {
            return false;
        }
    }

    public bool IsMiniLevel(string sceneName)
    {
        return ValidMiniLevelIndex(sceneName);
    }

    public int GetLevelSecretsCollected(int levelIndex)
    {
        return currentSaveData.SaveProfiles[currentSaveProfile].LevelData[levelIndex].SecretsCollected;
    }

    public float GetLevelTimeTrialTime(int levelIndex)
    {
        return currentSaveData.SaveProfiles[currentSaveProfile].LevelData[levelIndex].TimeTrialCompleteTime;
    }

    public int GetWorld1PercentageComplete()
    {
        return GetWorldPercentageComplete(0, 9, 0, 9);
    }

    public int GetWorld2PercentageComplete()
    {
        return GetWorldPercentageComplete(10, 17, 9, 16);
    }

    public int GetWorld3PercentageComplete()
    {
        return GetWorldPercentageComplete(18, 27, 16, 25);
    }

    private int GetWorldPercentageComplete(int startLevelIndex, int endLevelIndex, int minilevelStartIndex, int miniLevelEndIndex)
    {
        float completionScore = Mathf.InverseLerp(startLevelIndex, endLevelIndex, CompleteLevelIndex);
        int seedsCollected = 0;
        int goldAttained = 0;
        int i;
        for (i = startLevelIndex; i < endLevelIndex + 1; i++)
        {
            // The last level of the range counts one seed, the others three. A level adds to the
            // score only when it reaches its full amount, so 2 of 3 seeds adds nothing.
            int max = ((i != endLevelIndex) ? 3 : 1);
            int seeds = GetLevelSecretsCollected(i);
            if (seeds >= max)
            {
                seedsCollected += max;
            }
            TimeTrialTimes.TimeTrialMedal medal = TimeTrialTimes.Instance.GetMedal(i, GetLevelTimeTrialTime(i));
            if (medal == TimeTrialTimes.TimeTrialMedal.Gold)
            {
                goldAttained++;
            }
        }
        // World one divides by 9 * 3 + 1 = 28, matching the per-level maxima above.
        float seedScore = (float)seedsCollected / (float)((endLevelIndex - startLevelIndex) * 3 + 1);
        float goldScore = (float)goldAttained / (float)(endLevelIndex - startLevelIndex + 1);
        int minileveltimetrialscomplete = 0;
        int minilevelgoldscollected = 0;
        int j;
        // The end index is exclusive, so world one reads mini levels 0 to 8 and divides by 9.
        for (j = minilevelStartIndex; j < miniLevelEndIndex; j++)
        {
            SaveMiniLevelData data = GetMiniLevelData(j);
            if (data.TimeTrialUnlocked)
            {
                minileveltimetrialscomplete++;
                if (TimeTrialTimes.Instance.GetMiniLevelMedal(j, data.TimeTrialCompleteTime) == TimeTrialTimes.TimeTrialMedal.Gold)
                {
                    minilevelgoldscollected++;
                }
            }
        }
        float minileveltimescore = (float)minileveltimetrialscomplete / (float)(miniLevelEndIndex - minilevelStartIndex);
        float miniLevelGoldScore = (float)minilevelgoldscollected / (float)(miniLevelEndIndex - minilevelStartIndex);
        // Five parts, each from 0 to 1, weighted 20 each, so the result runs from 0 to 100.
        // Example: progress 3 of 9 gives 6.67, 12 of 28 seeds gives 8.57, with no golds or mini
        // trials the sum 15.24 rounds up to 16.
        return Mathf.CeilToInt(completionScore * 20f + seedScore * 20f + goldScore * 20f + minileveltimescore * 20f + miniLevelGoldScore * 20f);
    }

    public int GetGamePercentComplete()
    {
        // Each world percentage divided by about 3.33 contributes up to about 30 points, then the
        // sum is rounded up.
        return Mathf.CeilToInt((float)GetWorld1PercentageComplete() / 3.333333f + (float)GetWorld2PercentageComplete() / 3.33333f + (float)GetWorld3PercentageComplete() / 3.33333f);
    }

    public bool GetAchievementCompleted(Achievement achievement)
    {
        return currentSaveData.Achievements.completedAchievements.Contains(achievement);
    }

    public void SetAchievementCompleted(Achievement achievement)
    {
        // Adds without checking for an existing entry, so repeated calls store duplicates;
        // Contains in GetAchievementCompleted still answers correctly.
        currentSaveData.Achievements.completedAchievements.Add(achievement);
    }

    public SaveAchievements GetAchievementStats()
    {
        return currentSaveData.Achievements;
    }

    public bool LevelComplete(int levelIndex)
    {
        // CurrentLevel 4 means levels 0..3 are complete.
        return currentSaveData.SaveProfiles[currentSaveProfile].CurrentLevel > levelIndex;
    }

    public bool LevelUnlocked(int levelIndex)
    {
        // Level 0 is always open; any other level opens when the one before it is complete.
        if (levelIndex != 0)
        {
            return LevelComplete(levelIndex - 1);
        }
        return true;
    }

    public SaveMiniLevelData GetMiniLevelData(int levelIndex)
    {
        return currentSaveData.SaveProfiles[currentSaveProfile].MiniLevelData[levelIndex];
    }

    /// <summary>
    /// Maps a mini-level index to the main level whose three seeds unlock it. Mini 9 reads level
    /// 10, and mini 16 reads level 18. Indices of 25 and above, and negative ones, end in the
    /// exception or an array index error.
    /// </summary>
    public bool MiniLevelUnlocked(int levelIndex)
    {
        if (levelIndex < 9)
        {
            return GetLevelSecretsCollected(levelIndex) >= 3;
        }
        if (levelIndex >= 9 && levelIndex < 16)
        {
            return GetLevelSecretsCollected(levelIndex + 1) >= 3;
        }
        if (levelIndex >= 16 && levelIndex < 25)
        {
            return GetLevelSecretsCollected(levelIndex + 2) >= 3;
        }
        throw new ArgumentException("Invalid mini level index: " + levelIndex);
    }

    public void Load()
    {
        // Runs once; after that, later calls keep the data already in memory.
        if (!Loaded)
        {
            timeTrialTimes = TimeTrialTimes.Instance;
            // The local load never returns null: a missing or unreadable file yields fresh data.
            // The cloud load returns null when there is nothing usable.
            SaveData localData = LoadLocalSaveData();
            SaveData steamData = LoadSteamSaveData();
            string steamId;
            try
            {
                steamId = SteamUtils.Instance.SteamId;
            }
            catch
            {
                steamId = string.Empty;
            }
            bool useLocal = false;
            if (steamData == null)
            {
                currentSaveData = localData;
                useLocal = true;
            }
            else if (steamData.SaveDate <= localData.SaveDate)
            {
                currentSaveData = localData;
                useLocal = true;
            }
            else
            {
                currentSaveData = steamData;
            }
            if (useLocal)
            {
                Debug.Log("Loaded and using local save data");
                AnalyticsManager.SendGameAnalyticsDesignEvent("loadedsave:local");
            }
            else
            {
                Debug.Log("Loaded and using cloud save data");
                AnalyticsManager.SendGameAnalyticsDesignEvent("loadedsave:cloud");
            }
            // Repairs the chosen data before anything reads profiles or arrays from it.
            CleanCurrentSaveData();
            // The Switch pads take the remap saved with the data.
            if (Application.platform == RuntimePlatform.Switch)
            {
                InputHandler.UpdateSwitchControllerSchemes();
            }
        }
    }

    public void SetSaveProfile(int saveProfile)
    {
        currentSaveProfile = saveProfile;
    }

    /// <summary>
    /// Replaces the profile with a new one whose arrays are filled with default entries, because
    /// new SaveProfile arrays hold only nulls. The change stays in memory until Save.
    /// </summary>
    public void DeleteSaveProfile(int saveProfile)
    {
        currentSaveData.SaveProfiles[saveProfile] = new SaveProfile();
        for (int i = 0; i < currentSaveData.SaveProfiles[saveProfile].LevelData.Length; i++)
        {
            currentSaveData.SaveProfiles[saveProfile].LevelData[i] = new SaveLevelData();
        }
        for (int j = 0; j < currentSaveData.SaveProfiles[saveProfile].MiniLevelData.Length; j++)
        {
            currentSaveData.SaveProfiles[saveProfile].MiniLevelData[j] = new SaveMiniLevelData();
        }
    }

    /// <summary>
    /// Returns the live profile object, not a copy.
    /// </summary>
    public SaveProfile GetSaveProfile(int saveProfileIndex)
    {
        return currentSaveData.SaveProfiles[saveProfileIndex];
    }

    public int GetSaveProfileIndex()
    {
        return currentSaveProfile;
    }

    private SaveData LoadLocalSaveData()
    {
        if (File.Exists(SavePath))
        {
            try
            {
                string serializedData = File.ReadAllText(SavePath);
                SaveData deserializedData = JsonConvert.DeserializeObject<SaveData>(serializedData);
                // Validation throws on bad data, and the catch below treats that like a parse
                // failure.
                ValidateSaveData(deserializedData);
                return deserializedData;
            }
            catch
            {
                return CreateNewSaveData();
            }
        }
        SaveData savedata = CreateNewSaveData();
        return savedata;
    }

    /// <summary>
    /// Opens and reads the whole save file into memory, then decodes it with BinaryFormatter. A
    /// missing entry gives fresh data; failures to open, size or read show the system error dialog
    /// and throw.
    /// </summary>
    private SaveData LoadSwitchSaveData()
    {
        Debug.Log("Loading from Switch");
        EntryType entryType = default(EntryType);
        nn.Result result = FileSystem.GetEntryType(out entryType, SwitchSavePath);
        if (!result.IsSuccess())
        {
            return CreateNewSaveData();
        }
        FileHandle fileHandle = default(FileHandle);
        result = nn.fs.File.Open(out fileHandle, SwitchSavePath, OpenFileMode.Read);
        if (!result.IsSuccess())
        {
            nn.err.Error.Show(result);
            throw new InvalidOperationException("Could not open save file, result: " + result);
        }
        long fileSize = 0L;
        result = nn.fs.File.GetSize(out fileSize, fileHandle);
        if (!result.IsSuccess())
        {
            nn.err.Error.Show(result);
            throw new InvalidOperationException("Could not get file size, result: " + result);
        }
        byte[] saveData = new byte[fileSize];
        result = nn.fs.File.Read(fileHandle, 0L, saveData, fileSize);
        if (!result.IsSuccess())
        {
            nn.err.Error.Show(result);
            throw new InvalidOperationException("Could not read file, result: " + result);
        }
        nn.fs.File.Close(fileHandle);
        using (MemoryStream memoryStream = new MemoryStream(saveData))
        {
            BinaryFormatter binaryFormatter = new BinaryFormatter();
            SaveData data = (SaveData)binaryFormatter.Deserialize(memoryStream);
            if (data == null)
            {
                return CreateNewSaveData();
            }
            return data;
        }
    }

    private SaveData LoadSteamSaveData()
    {
        // Any read or parse failure returns null, which makes Load fall back to the local copy.
        byte[] saveData = SteamUtils.Instance.LoadSteamCloudFile("cloudsave.sav");
        if (saveData == null)
        {
            return null;
        }
        try
        {
            SaveData deserializedData = JsonConvert.DeserializeObject<SaveData>(Encoding.UTF8.GetString(saveData));
            ValidateSaveData(deserializedData);
            return deserializedData;
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Builds three profiles with every level and mini-level slot filled, so callers can read
    /// entries without null checks.
    /// </summary>
    private SaveData CreateNewSaveData()
    {
        SaveData saveData = new SaveData();
        try
        {
            saveData.SteamId = SteamUtils.Instance.SteamId;
        }
        catch
        {
            saveData.SteamId = string.Empty;
        }
        for (int i = 0; i < 3; i++)
        {
            saveData.SaveProfiles[i] = new SaveProfile();
            for (int j = 0; j < saveData.SaveProfiles[i].LevelData.Length; j++)
            {
                saveData.SaveProfiles[i].LevelData[j] = new SaveLevelData();
            }
            for (int k = 0; k < saveData.SaveProfiles[i].MiniLevelData.Length; k++)
            {
                saveData.SaveProfiles[i].MiniLevelData[k] = new SaveMiniLevelData();
            }
        }
        return saveData;
    }

    /// <summary>
    /// Fills in sections missing from older or partial saves, and pads the level arrays to at least
    /// 28 and the mini-level arrays to at least 25 entries. Existing entries keep their index and
    /// null entries become defaults; longer arrays keep their length.
    /// </summary>
    private void CleanCurrentSaveData()
    {
        if (currentSaveData == null)
        {
            throw new InvalidOperationException("Attempt to clean save data when no save data has been loaded");
        }
        if (currentSaveData.Achievements == null)
        {
            currentSaveData.Achievements = new SaveAchievements();
        }
        if (currentSaveData.Analytics == null)
        {
            currentSaveData.Analytics = new SaveAnalyticsData();
        }
        if (currentSaveData.SwitchRemapping == null)
        {
            currentSaveData.SwitchRemapping = new SwitchRemapping();
        }
        if (currentSaveData.SaveProfiles == null || currentSaveData.SaveProfiles.Length != 3)
        {
            currentSaveData.SaveProfiles = new SaveProfile[3];
        }
        for (int i = 0; i < currentSaveData.SaveProfiles.Length; i++)
        {
            SaveMiniLevelData[] minilvldata = currentSaveData.SaveProfiles[i].MiniLevelData;
            // A short array is swapped for a full-size one, and the loop copies the old entries
            // across by index.
            if (minilvldata == null || minilvldata.Length < 25)
            {
                minilvldata = new SaveMiniLevelData[25];
            }
            int j;
            for (j = 0; j < minilvldata.Length; j++)
            {
                if (j >= currentSaveData.SaveProfiles[i].MiniLevelData.Length)
                {
                    minilvldata[j] = new SaveMiniLevelData();
                }
                else if (currentSaveData.SaveProfiles[i].MiniLevelData[j] == null)
                {
                    minilvldata[j] = new SaveMiniLevelData();
                }
                else
                {
                    minilvldata[j] = currentSaveData.SaveProfiles[i].MiniLevelData[j];
                }
            }
            currentSaveData.SaveProfiles[i].MiniLevelData = minilvldata;
            SaveLevelData[] lvldata = currentSaveData.SaveProfiles[i].LevelData;
            if (lvldata == null || lvldata.Length < 28)
            {
                lvldata = new SaveLevelData[28];
            }
            for (int k = 0; k < lvldata.Length; k++)
            {
                if (k >= currentSaveData.SaveProfiles[i].LevelData.Length)
                {
                    lvldata[k] = new SaveLevelData();
                }
                else if (currentSaveData.SaveProfiles[i].LevelData[k] == null)
                {
                    lvldata[k] = new SaveLevelData();
                }
                else
                {
                    lvldata[k] = currentSaveData.SaveProfiles[i].LevelData[k];
                }
            }
            currentSaveData.SaveProfiles[i].LevelData = lvldata;
        }
    }

    /// <summary>
    /// Throws on data written by a newer version, on a missing profile among the three, on negative
    /// progress, and on null or negative values in levels 0..17. Level numbers in the messages are
    /// 1-based.
    /// </summary>
    private void ValidateSaveData(SaveData saveData)
    {
        if (saveData.Version > 1)
        {
            throw new Exception("Save data version is greater then games version");
        }
        for (int i = 0; i < 3; i++)
        {
            SaveProfile profile = saveData.SaveProfiles[i];
            if (profile == null)
            {
                throw new ArgumentException("Save profile not set");
            }
            if (profile.CurrentLevel < 0)
            {
                throw new ArgumentException("Current level cannot be less then 0");
            }
            if (profile.LevelData == null)
            {
                throw new ArgumentException("Level data is null");
            }
            for (int j = 0; j < 18; j++)
            {
                if (profile.LevelData[j] == null)
                {
                    throw new ArgumentException(string.Format("Level {0} data cannot be null", j + 1));
                }
                if (profile.LevelData[j].CompletionTime < 0f)
                {
                    throw new ArgumentException(string.Format("Level {0} completion time cannot be less then 0", j + 1));
                }
                if (profile.LevelData[j].SecretsCollected < 0)
                {
                    throw new ArgumentException(string.Format("Level {0} secrets cannot be less then 0", j + 1));
                }
            }
        }
    }

    /// <summary>
    /// Stamps version and date, then writes on a new thread and returns before the write ends. If
    /// reading the Steam id fails, the previous id stays.
    /// </summary>
    public void Save()
    {
        try
        {
            currentSaveData.Version = 1;
            currentSaveData.SaveDate = DateTime.UtcNow;
            try
            {
                currentSaveData.SteamId = SteamUtils.Instance.SteamId;
            }
            catch
            {
            }
            // Unity's API generally has to be called from the main thread, so these values are
            // read here and the worker uses only the captured copies.
            SteamUtils steamUtils = SteamUtils.Instance;
            string folderPath = FolderPath;
            string savePath = SavePath;
            new Thread(delegate()
            {
                // Serializes overlapping saves so two threads never write the files at the same
                // time. The object is serialized when the worker runs, so changes made after Save
                // returns can be included.
                lock (saveLock)
                {
                    try
                    {
                        // The same JSON text goes to the local file and to the cloud file, so
                        // either copy can be read back by Load.
                        string data = JsonConvert.SerializeObject(currentSaveData);
                        Directory.CreateDirectory(folderPath);
                        File.WriteAllText(savePath, data);
                        steamUtils.SaveSteamCloudFile("cloudsave.sav", Encoding.UTF8.GetBytes(data));
                    }
                    catch (Exception saveException)
                    {
                        // Errors on the worker are only logged; the caller is never told that a
                        // save failed.
                        Debug.LogError("Failed to save game data: " + saveException.Message + "\n" + saveException.StackTrace);
                    }
                }
            }).Start();
        }
        catch (Exception ex)
        {
            Debug.LogError("Failed to save game data: " + ex.Message + "\n" + ex.StackTrace);
        }
    }

    public void Shutdown()
    {
    }

    private void SaveToSwitch()
    {
        Debug.Log("Saving to Switch!");
    }

    /// <summary>
    /// Opens the preselected user, gets its id and mounts that user's save area under
    /// SwitchMountName; each failed step throws with the platform result.
    /// </summary>
    private void MountSwitchSaveSystem()
    {
        nn.account.Account.Initialize();
        nn.account.UserHandle userHandle = default(nn.account.UserHandle);
        nn.account.Uid userId = default(nn.account.Uid);
        nn.Result result = nn.account.Account.OpenPreselectedUser(out userHandle);
        if (!result.IsSuccess())
        {
            throw new InvalidOperationException("Could not load preselected user, result: " + result);
        }
        result = nn.account.Account.GetUserId(out userId, userHandle);
        if (!result.IsSuccess())
        {
            throw new InvalidOperationException("Could not get user id, result: " + result);
        }
        result = nn.fs.SaveData.Mount(SwitchMountName, userId);
        if (!result.IsSuccess())
        {
            throw new InvalidOperationException("Could not mount switch save data: " + result);
        }
    }

    [Serializable]
    public class SwitchRemapping
    {
        public SwitchRemappingSinglePlayer SwitchRemapSinglePlayer;

        public SwitchRemappingTwoPlayerFull SwitchRemapTwoPlayerFullPlayerOne;

        public SwitchRemappingTwoPlayerFull SwitchRemapTwoPlayerFullPlayerTwo;

        public SwitchRemappingTwoPlayerJoycon SwitchRemapTwoPlayerJoyConPlayerOne;

        public SwitchRemappingTwoPlayerJoycon SwitchRemapTwoPlayerJoyConPlayerTwo;
    }

    [Serializable]
    public class SaveLevelData
    {
        public int SecretsCollected;

        /// <summary>
        /// float.MaxValue marks "no time yet", so Mathf.Min in UpdateLevelData keeps any real time.
        /// </summary>
        public float CompletionTime = float.MaxValue;

        public float TimeTrialCompleteTime = float.MaxValue;
    }

    [Serializable]
    public class SaveMiniLevelData
    {
        public bool TimeTrialUnlocked;

        public float TimeTrialCompleteTime = float.MaxValue;
    }

    [Serializable]
    public class SaveProfile
    {
        public DateTime LastSaveDate;

        public int CurrentLevel;

        /// <summary>
        /// The arrays start full of nulls; CreateNewSaveData, DeleteSaveProfile and
        /// CleanCurrentSaveData fill them.
        /// </summary>
        public SaveLevelData[] LevelData = new SaveLevelData[28];

        public SaveMiniLevelData[] MiniLevelData = new SaveMiniLevelData[25];

        public bool ShownWorld1TimeTrialUnlock;

        public bool ShownWorld2TimeTrialUnlock;

        public bool ShownWorld3TimeTrialUnlock;
    }

    [Serializable]
    public class SaveAnalyticsData
    {
        public bool StartedMiniLevel;
    }

    [Serializable]
    public class SaveAchievements
    {
        public int TrampolineBounces;

        public int MushroomBounces;

        public int PlantedFlagCount;

        public int StickyWallCount;

        public int GodModeLevelIndex;

        public int CreatedBridges;

        public int CreatedPlatforms;

        public int CreatedBoxes;

        public List<Achievement> completedAchievements = new List<Achievement>();
    }

    [Serializable]
    private class SaveData
    {
        public ColorBlindMode ColourBlindMode;

        public int Version = 1;

        /// <summary>
        /// The oldest possible date, so any saved copy counts as newer when Load compares dates.
        /// </summary>
        public DateTime SaveDate = DateTime.MinValue;

        public string SteamId = string.Empty;

        public SaveProfile[] SaveProfiles = new SaveProfile[3];

        public SaveAchievements Achievements = new SaveAchievements();

        public SaveAnalyticsData Analytics = new SaveAnalyticsData();

        public SwitchRemapping SwitchRemapping = new SwitchRemapping();
    }
}
