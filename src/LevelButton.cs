/*
 * Builds a miniature preview of a level inside a level-select button and starts that level when
 * clicked. GenerateLevel loads the level's planet data and adds one PlanetGUI child per planet. It
 * scales each planet's position into the button's area, picks a coloured sprite by team number and
 * sizes the planet by its maximum size. OnClick passes levelID to LevelManager.
 */
using UnityEngine;

public class LevelButton : MonoBehaviour
{
    public UITexture levelImage;

    public UILabel lvlName;

    public UISprite lockSprite;
    public UISprite completeSprite;

    public Sprite blueSprite;
    public Sprite yellowSprite;
    public Sprite greenSprite;
    public Sprite redSprite;

    public int levelID = -1;

    float mostLeft = 0;
    float mostRight = 0;
    float mostTop = 0;
    float mostBot = 0;

    public void GenerateLevel(TextAsset lvlToGenerate)
    {
        GameObject planetPrefab = (GameObject)Resources.Load("PlanetGUI", typeof(GameObject));
        PlanetContainer planetContainer = PlanetContainer.Load(lvlToGenerate);

        float levelSelectWidth = GetComponent<UISprite>().width;
        float levelSelectHeight = GetComponent<UISprite>().height - 100f;
        float mostFarPlanetDist = planetContainer.maxDist;

        foreach (PlanetData p in planetContainer.Planets)
        {
            //spawn planet
            GameObject newPlanet = NGUITools.AddChild(gameObject, planetPrefab);

            newPlanet.GetComponent<UISprite>().depth = 5;

            // Positions are divided by 1.5 times the farthest planet distance and then halved. For
            // example, posX 100, maxDist 100 and width 300 give 100, a third of the width from the
            // centre. The y position uses the height less 100 and is shifted up 25.
            float xPos = (p.posX * levelSelectWidth) / (mostFarPlanetDist + mostFarPlanetDist / 2) / 2f;
            float yPos = (p.posY * levelSelectHeight) / (mostFarPlanetDist + mostFarPlanetDist / 2) / 2f + 25f;

            newPlanet.transform.localPosition = new Vector3(xPos, yPos);
            this.SetColor(newPlanet, p.teamColor);

            // maxSize 0, 1 and 2 pick the level 1 to 3 upgrade scales enlarged by 1.3. Any other
            // value keeps the prefab's scale.
            if (p.maxSize == 0)
            {
                newPlanet.transform.localScale = UpgradeStatsLevel1.scale * 1.3f;
            }
            if (p.maxSize == 1)
            {
                newPlanet.transform.localScale = UpgradeStatsLevel2.scale * 1.3f;
            }
            if (p.maxSize == 2)
            {
                newPlanet.transform.localScale = UpgradeStatsLevel3.scale * 1.3f;
            }
        }
    }

    private void OnClick()
    {
        LevelManager.instance.PlayLevel(levelID);
    }

    private void SetColor(GameObject planet, int teamColor)
    {
        // Team numbers 1 to 4 map to the blue, yellow, green and red sprites. Any other number,
        // such as 0, keeps the prefab's sprite.
        if (teamColor == 1)
        {
            planet.GetComponent<UISprite>().spriteName = "blue";
        }
        if (teamColor == 2)
        {
            planet.GetComponent<UISprite>().spriteName = "yellow";
        }
        if (teamColor == 3)
        {
            planet.GetComponent<UISprite>().spriteName = "green";
        }
        if (teamColor == 4)
        {
            planet.GetComponent<UISprite>().spriteName = "red";
        }
    }
}
