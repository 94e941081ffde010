/*
 * Holds the pollution value, starting at 50 of a maximum 100, and draws it as an image fill and a
 * row of point images. GameManager shifts it with the gain and decrease methods, reads it, clamps
 * it and writes it back before calling PollutionBarChanger.
 */
using UnityEngine;
using UnityEngine.UI;

public class PollutionBar : MonoBehaviour
{

    public Text pollutionText;
    public Image pollutionBar;
    public Image[] pollutionPoints;
    private float pollution;
    private float maxPollution = 100;
    private float startingPollution = 50;

    public MoneyBar moneybar;

   

    private void Start()
    {
        pollution = startingPollution;
        if (pollution > maxPollution)
        {
            pollution = maxPollution;
        }
        PollutionBarChanger();

    }

    private void Update()
    {
        // While the shared reset flag is true, pollution is set back to its starting value and
        // redrawn each frame.
        if (GameManager.reset == true)
        {
            pollution = startingPollution;
            if(pollution > maxPollution)
            {
                pollution = maxPollution;
            }
            PollutionBarChanger();
        }
    }

    public void PollutionBarChanger()
    {
        // update bar value
        pollutionBar.fillAmount = pollution / maxPollution; ;

        // Example: pollution 60 gives fill 0.6 and keeps points 0 to 5 enabled, since only points
        // from 6 × 10 = 60 upward count as at or above 60.
        for (int i = 0; i < pollutionPoints.Length; i++)
        {
            pollutionPoints[i].enabled = !DisplayPollutionPoints(pollution, i);
        }
    }

    //helper
    public bool DisplayPollutionPoints(float _progress, int pointNumber)
    {
        return (pointNumber * 10) >= _progress;
    }


    public void PollutionGainChoice(float pollutionValue)
    {
        // Both changes apply only while pollution is 0 or more, unlike MoneyBar, which needs a
        // value above 0.
        if (pollution >= 0)
        {
            pollution = pollution + pollutionValue;
        }
        
    }

    public void PollutionDecreaseChoice(float pollutionValue)
    {
        
         if (pollution >= 0)
         {
             pollution = pollution - pollutionValue;

         }
    }

    public float ReturnPollutionVal()
    {
        return pollution;
    }

    public void SetPollutionVal(float pollutionValue)
    {
        pollution = pollutionValue;
    }


}
