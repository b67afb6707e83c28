/*
 * Coin progress bar: the fill eases toward Amount over MaxAmount, and the label shows the current
 * Amount.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CoinBar : MonoBehaviour
{
    [SerializeField]
    private Image coinfullImage;

    [SerializeField]
    private Text coinText;

    // Use this for initialization
    void Start()
    {
        coinText.text = Convert.ToInt32(GameConstants.MaxAmount).ToString();
    }

    // Update is called once per frame
    void Update()
    {
        // A Lerp with t = deltaTime closes about a sixtieth of the remaining gap per frame at 60
        // fps, so the bar glides instead of jumping.
        coinfullImage.fillAmount = Mathf.Lerp(coinfullImage.fillAmount, GameConstants.Amount / GameConstants.MaxAmount, Time.deltaTime * 1f);
        coinText.text = GameConstants.Amount.ToString("0.##");
    }
}
