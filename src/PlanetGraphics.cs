/*
 * Draws a planet's team look: the planet sprite, a ring sprite for the largest size it can reach,
 * dots for its current size, and health and upgrade bars. Team numbers 1 to 4 select the blue,
 * yellow, green and red sprite sets, and any other number selects the neutral set. Planet calls
 * SetTeamColor, SetPlanetRings and SetBars as its state changes.
 */
using UnityEngine;

public class PlanetGraphics : MonoBehaviour
{
    public TeamSprites blueSprites;
    public TeamSprites yellowSprites;
    public TeamSprites greenSprites;
    public TeamSprites redSprites;
    public TeamSprites neutralSprites;

    public SpriteRenderer dot1;
    public SpriteRenderer dot2;
    public SpriteRenderer dot3;

    public SpriteRenderer planet;
    public SpriteRenderer UIElement;
    public SpriteRenderer healthBarGfx;
    public SpriteRenderer upgradeBarGfx;

    public Transform healthBar;
    public Transform upgradeBar;

    public Planet myPlanet;

    Transform myTransform;

    void Awake()
    {
        // Starts neutral; SetTeamColor reads myPlanet, so that reference must already be assigned.
        SetTeamColor(0, false);
        myTransform = transform;
    }


    public void SetPlanetRings(int currentSize, int maxSize, int teamNumber)
    {
        // Size values outside 0..2 leave the ring sprite and dots unchanged.
        switch (maxSize)
        {
            case 0:
                UIElement.sprite = GetTeamColor(teamNumber).UIElements[0];
                break;
            case 1:
                UIElement.sprite = GetTeamColor(teamNumber).UIElements[1];
                break;
            case 2:
                UIElement.sprite = GetTeamColor(teamNumber).UIElements[2];
                break;
        }
        switch (currentSize)
        {
            case 0:
                dot1.enabled = false;
                dot2.enabled = false;
                dot3.enabled = false;
                // A normal planet shows one dot only when occupied; big shows two, biggest three.
                if (myPlanet.occupied)
                    dot1.enabled = true;
                break;
            case 1:
                dot1.enabled = true;
                dot2.enabled = true;
                dot3.enabled = false;
                break;
            case 2:
                dot1.enabled = true;
                dot2.enabled = true;
                dot3.enabled = true;
                break;
        }
    }

    public void SetTeamColor(int teamNumber, bool wasOccupied)
    {
        Animation anim = GetComponent<Animation>();


        if (wasOccupied == true)
        {
            // The current sprite is copied to PlanetFade before the planet sprite is swapped
            // below, so the die animation fades the old color; the IsPlaying check avoids queuing
            // it twice.
            if (teamNumber == 0 && !anim.IsPlaying("planet_die"))
            {
                transform.Find("PlanetFade").GetComponent<SpriteRenderer>().sprite = planet.sprite;
                anim.PlayQueued("planet_die");
            }
        }


        TeamSprites teamColor = GetTeamColor(teamNumber);

        planet.sprite = teamColor.planetSprite;
        if (teamNumber != 0)
        {
            anim.PlayQueued("planet_occupy");
        }
        else
        {
            // Going neutral collapses both bars to zero width.
            upgradeBar.localScale = new Vector3(0, upgradeBar.localScale.y, 0);
            healthBar.localScale = new Vector3(0, healthBar.localScale.y, 0);
        }
        dot1.sprite = teamColor.Dot;
        dot2.sprite = teamColor.Dot;
        dot3.sprite = teamColor.Dot;
        healthBarGfx.sprite = teamColor.Healthbar;
        upgradeBarGfx.sprite = teamColor.Healthbar;
        // Rings are redrawn from the planet's own team, not from teamNumber.
        SetPlanetRings((int)myPlanet.currentSize, (int)myPlanet.maxSize, (int)myPlanet.team.teamColor);
    }

    TeamSprites GetTeamColor(int teamNumber)
    {
        switch (teamNumber)
        {
            case 1:
                return blueSprites;
            case 2:
                return yellowSprites;
            case 3:
                return greenSprites;
            case 4:
                return redSprites;

        }

        return neutralSprites;

    }

    public void SetBars(int teamNumber)
    {
        // Width is progress over maximum clamped to 0..1, e.g. health 12.5 of 25 gives 0.5.
        upgradeBar.transform.localScale = new Vector3(Mathf.Clamp(myPlanet.curUpgrade / myPlanet.maxUpgrade, 0, 1), upgradeBar.transform.localScale.y, 1);
        healthBar.transform.localScale = new Vector3(Mathf.Clamp(myPlanet.curHealth / myPlanet.maxHealth, 0, 1), healthBar.transform.localScale.y, 1);

        healthBarGfx.sprite = GetTeamColor(teamNumber).Healthbar;
        upgradeBarGfx.sprite = GetTeamColor(teamNumber).Healthbar;

        // Any upgrade progress dims the health bar to half opacity.
        if (myPlanet.curUpgrade > 0f)
        {
            healthBarGfx.color = new Color(1, 1, 1, 0.5f);
        }
        else
        {
            healthBarGfx.color = new Color(1, 1, 1, 1f);
        }
    }
}
