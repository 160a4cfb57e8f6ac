/*
 * Shows player health as a row of heart images. One image appears per point of MaxHP, and each is
 * marked full, half or empty according to current health, held in minHp.
 */
using UnityEngine;
using UnityEngine.UI;

public class Player_HeartIndicator : AppBase, IDamageable, IHealable
{
    [SerializeField]
    private Image[] heartImages;

    private float minHp;
    private float maxHP;

    private void Start()
    {
        // Includes inactive children and replaces any serialized array.
        heartImages = GetComponentsInChildren<Image>(true);

        Stats stats = transform.root.GetComponent <PlayerStats>();
        minHp = stats.MinHP;
        maxHP = stats.MaxHP;

        UpdateHearts();
    }

    private void UpdateHearts()
    {
        for(int i = 0; i < heartImages.Length; i++)
        {
            // With maxHP 3, hearts 0 to 2 are shown and the rest are hidden.
            bool hasHeart = i < maxHP;
            heartImages[i].gameObject.SetActive (hasHeart);

            if(hasHeart)
            {
                // With minHp 2.5, hearts 0 and 1 are full, heart 2 is half (|2 − 2.5| is 0.5), and
                // heart 3 and above are empty.
                if(i >= minHp)
                {
                    heartImages[i].sprite = Assets.heartEmpty;
                }
                else if(Mathf.Abs (i - minHp) != 0.5f)
                {
                    heartImages[i].sprite = Assets.heartFull;
                }
                else
                {
                    heartImages[i].sprite = Assets.heartHalf;
                }
            }
        }
    }

    public void OnDamaged(DamageInfo _damageInfo)
    {
        minHp = _damageInfo.MinHP;
        maxHP = _damageInfo.MaxHP;
        UpdateHearts();
    }

    public void OnDeath()
    {
        // Death empties every heart but keeps the same number shown.
        minHp = 0f;
        UpdateHearts();
    }

    public void OnHealed(float _minhp, float _maxhp)
    {
        minHp = _minhp;
        maxHP = _maxhp;
        UpdateHearts();
    }
}
