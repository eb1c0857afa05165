/*
 * Copies the level list set in the inspector into the GameStats arrays and builds one scroll-panel
 * button for each level that has a level file. It tracks unlocked and completed flags, records the
 * best completion time and sends analytics. PlayLevel starts a room for an unlocked level. Slot
 * GameObjects are named by their level index, and CenterOnLevel finds them again by that name, so
 * GenerateLevelSlots must run first.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelManager : MonoBehaviour 
{
    public static LevelManager instance;
    public GameObject silverSlot;
    public List<Level> levels = new List<Level>();

    public Transform draggablePanel;
    private GameObject currentCenteredChild;

    public GoogleAnalyticsV3 analytics;


    private void Awake()
    {
        instance = this;

        GameStats.levelsArray = new Level[levels.Count];
        levels.CopyTo(GameStats.levelsArray);
        for (int i = 0; i < levels.Count; i++)
        {
            // Writes by index into levelsArrayTest without resizing it, so that array needs at
            // least levels.Count entries.
            GameStats.levelsArrayTest[i] = levels[i];
        }

        SetUpLevels();
    }

    void Start()
    {
        analytics.StartSession();
    }


    public void SetUpLevels()
    {
        // DestroyImmediate removes the child at once; Destroy is deferred to the end of the frame,
        // so childCount would never drop and this loop would not end.
        while (draggablePanel.childCount != 0)
        {
            DestroyImmediate(draggablePanel.transform.GetChild(0).gameObject);
        }

        for (int i = 0; i < levels.Count; i++)
        {
            GameStats.levelsArrayTest[i] = levels[i];
        }

        GenerateLevelSlots();
    }

    public void ResetLevels()
    {
        for (int i = 0; i < GameStats.levelsArrayTest.Length; i++)
        {
            GameStats.levelsArrayTest[i].saveData.isUnlocked = false;
            GameStats.levelsArrayTest[i].saveData.isCompleted = false;

            if (i == 0)
                levels[i].saveData.isUnlocked = true;
        }

        SaveDataWeb.Save();
    }



    void GenerateLevelSlots()
    {
        for (int i = 0; i < GameStats.levelsArrayTest.Length; i++)
        {
            // Levels without a file get no slot, but they keep their index, so slot names can skip
            // numbers.
            if (GameStats.levelsArrayTest[i].levelFile != null)
            {
                // The levelID equals the array index, which PlayLevel and CheckButtonData use to
                // look levels up.
                GameStats.levelsArrayTest[i].levelID = i;

                GameObject slotChild = NGUITools.AddChild(draggablePanel.gameObject, silverSlot);
                slotChild.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
                slotChild.name = i.ToString();
                SetLevelData(slotChild, GameStats.levelsArrayTest[i], i);
            }
        }
    }

    void SetLevelData(GameObject slot, Level level, int index)
    {
        slot.GetComponent<UIDragScrollView>().scrollView = draggablePanel.GetComponent<UIScrollView>();
        LevelButton btn = slot.GetComponent<LevelButton>();
        btn.levelID = index;
        // Shown numbers are 1-based: index 0 reads "Level 1".
        btn.lvlName.text = "Level " + (index + 1);
        btn.GenerateLevel(level.levelFile);
    }




    public void CheckButtonData()
    {
        LevelButton[] buttons = (LevelButton[]) FindObjectsOfType(typeof(LevelButton));
        foreach (LevelButton btn in buttons)
        {
            // Every button is first reset to locked and not completed, then the save flags turn
            // the sprites back as needed.
            btn.lockSprite.gameObject.SetActive(true);
            btn.completeSprite.gameObject.SetActive(false);
            if (GameStats.levelsArrayTest[btn.levelID].saveData.isCompleted)
            {
                btn.completeSprite.gameObject.SetActive(true);
            }
            if (GameStats.levelsArrayTest[btn.levelID].saveData.isUnlocked)
            {
                btn.lockSprite.gameObject.SetActive(false);
            }
        }
    }

    public void Reset()
    {
        draggablePanel.GetComponent<UIScrollView>().ResetPosition();
    }

    public void CenterOnLevel()
    {
        // Slot "0" is the fallback. The loop below, from the last index down to 1, replaces it
        // with the highest level that is unlocked but not completed and has a file.
        Transform levelSlotToCenterOn = draggablePanel.FindChild("0").transform;
        draggablePanel.GetComponent<UICenterOnChild>().CenterOn(levelSlotToCenterOn);

        for (int i = GameStats.levelsArrayTest.Length - 1; i > 0; i--) {
			Level level = GameStats.levelsArrayTest[i];
            if (level.saveData.isUnlocked && !level.saveData.isCompleted && level.levelFile != null)
            {
				levelSlotToCenterOn = draggablePanel.FindChild(level.levelID.ToString()).transform;
                draggablePanel.GetComponent<UICenterOnChild>().CenterOn(levelSlotToCenterOn);
                break;
            }
        }       
    }

    public void SetLevelCompleted(Level completedLevel)
    {
        completedLevel.saveData.isCompleted = true;

        analytics.LogScreen(completedLevel.levelFile.name);
        analytics.LogEvent("LevelsWeb", "Level duration", completedLevel.levelFile.name, (long)Time.timeSinceLevelLoad);
        analytics.DispatchHits();


        // A stored duration of 0 means no time has been recorded yet. Otherwise the faster run
        // wins: a stored 45 and a run of 30.4 seconds store 30.
        if (Time.timeSinceLevelLoad < completedLevel.saveData.levelDuration || completedLevel.saveData.levelDuration == 0)
        {
            completedLevel.saveData.levelDuration = Mathf.RoundToInt(Time.timeSinceLevelLoad);

        }

        for (int i = 0; i < GameStats.levelsArrayTest.Length; i++)
        {
            // The completed level is matched by reference, and the level after it is unlocked. The
            // last level has no next level, so nothing is unlocked.
            if (GameStats.levelsArrayTest[i] == completedLevel && i + 1 < GameStats.levelsArrayTest.Length)
            {
                SetLevelUnlocked(GameStats.levelsArrayTest[i+1]);
            }
        }
    }

    private void SetLevelUnlocked(Level level)
    {
        level.saveData.isUnlocked = true;
    }

    private Level FindNextLevelWithSameDifficulty(Level completedLevel)
    {
        Level.Difficulties diffToCheckFor = completedLevel.difficulty;

        foreach (Level level in GameStats.levelsArrayTest)
        {
            if (level.difficulty == diffToCheckFor && !level.saveData.isUnlocked)
            {
                return level;
            }
        }

        return null;
    }

    public void PlayLevel(int levelID)
    {
        if (GameStats.levelsArrayTest[levelID].saveData.isUnlocked)
        {
            LevelGenerator.instance.currentLevel = GameStats.levelsArrayTest[levelID];
            // The room is named after the level file.
            Lobby.instance.CreateNewRoom(GameStats.levelsArrayTest[levelID].levelFile.name);
        }
    }
}
