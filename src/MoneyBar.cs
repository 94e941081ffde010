/*
 * Holds the money value on a 0 to 100 scale and draws it as an image fill plus a row of point
 * images. GameManager changes it through the choice methods, reads it back, clamps it, writes it
 * with SetMoneyVal and then calls MoneyBarChanger to redraw.
 */
using UnityEngine;
using UnityEngine.UI;

public class MoneyBar : MonoBehaviour
{
    public Text moneyText;
    public Image moneyBar;
    public Image[] moneyPoints;
    private float money;
    private float maxMoney = 100;
    private float lerpSpeed;

    public PollutionBar pollutionBar;




    private void Start()
    {
        money = 50;
        if (money > maxMoney)
        {
            money = maxMoney;
        }
        MoneyBarChanger();

    }

    void Update()
    {
        // While the shared reset flag stays true, the value is forced back to 50 and redrawn every
        // frame.
        if(GameManager.reset == true)
        {
            money = 50;
            if (money > maxMoney)
            {
                money = 50;
            }
            MoneyBarChanger();
        }
    }

    public void MoneyBarChanger()
    {
        // update bar value
       
        moneyBar.fillAmount = money / maxMoney;

        for(int i =0; i < moneyPoints.Length; i++)
        {
            moneyPoints[i].enabled = !DisplayMoneyPoints(money, i);
        }

    }

    /// <summary>
    /// Point i counts as covered when i × 10 is at or above the value, and covered points are
    /// disabled; with money 40, points 0 to 3 stay enabled and the rest are hidden.
    /// </summary>
    private bool DisplayMoneyPoints(float _progress, int pointNumber)
    {
        return (pointNumber * 10) >= _progress;
    }


    public void MoneyLossChoice(float moneyValue)
    {
        
          if(money > 0)
          {
              money = money - moneyValue;
          }
        
    }

    public void MoneyGainChoice(float moneyValue)
    {
        if (money > 0)
        {
            money = money + moneyValue;
        }

    }

    public float ReturnMoneyVal()
    {
        return money;
    }

    public void SetMoneyVal(float moneyValue)
    {
        money = moneyValue;
    }

}
