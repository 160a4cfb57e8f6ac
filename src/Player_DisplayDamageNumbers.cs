/*
 * Shows floating numbers above damaged targets and "+amount" on coin pickups, using a fixed pool
 * of text objects cloned in Start. Each display claims the first inactive text, moves it up, fades
 * it out and deactivates it, which returns it to the pool.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;

public class Player_DisplayDamageNumbers : AppBase, IDamageCallback, IPlayerInventory
{
    [SerializeField]
    private Text damageTextTemplate;
    private Text[] damageTexts;
    private Camera camera;
    private Player player;

    [SerializeField]
    private int totalDamageTexts = 8;

    private Vector3 bounceTextSize = new Vector3(0.02f, 0.02f, 0.02f);
    private Color standardColor = Color.white;

    private void Start () 
    {
        camera = CameraManager.Instance.unityCamera;
        player = transform.root.gameObject.GetComponent <Player>();

        if(damageTextTemplate != null)
        {
            // Pool size is totalDamageTexts (8 by default); a display requested while every text
            // is active shows nothing.
            damageTexts = new Text [totalDamageTexts];

            for(int i = 0; i < totalDamageTexts; i++)
            {
                damageTexts[i] = Instantiate(damageTextTemplate, transform);
                damageTexts[i].gameObject.SetActive(false);
            }
        }
    }
    public void OnDamageDone(Stats _target, DamageInfo _info, bool _applyEffect)
    {
        // Damage whose MaxHP is exactly 0.01 produces no number.
        if(_info.MaxHP == 0.01f)
        {
            return;
        }

        Vector3 enemyPosition = _target.transform.position;
        // Places the number 1.45 times the collider height above the target's position.
        enemyPosition.y += _target.Collider.bounds.size.y * 1.45f;
        // Critical hits, as judged by the player's stats, get the bounce.
        StartCoroutine(DisplayTextCoroutine(enemyPosition, _info.Amount.ToString(), player.Stats.IsDamageCritical(_info.Amount)));
    }

    private IEnumerator DisplayTextCoroutine(Vector3 _worldPosition, string _text, bool _bounceText)
    {
        for(int i = 0; i < damageTexts.Length; i++)
        {
            if(!damageTexts[i].gameObject.activeSelf)
            {
                // Color is reset because the previous fade left alpha at 0.
                damageTexts[i].color = standardColor;
                damageTexts[i].text = _text;
                // A random offset of up to 0.15 units keeps repeated numbers from landing on the
                // same spot.
                damageTexts[i].transform.position = _worldPosition + Random.insideUnitSphere * 0.15f;
                damageTexts[i].gameObject.SetActive (true);

                if(_bounceText)
                {
                    // Punches the scale for 0.25 s with zero vibrato and zero elasticity.
                    damageTexts[i].transform.DOPunchScale (bounceTextSize, 0.25f, 0, 0f);
                }

                // Rises 1 unit over 0.5 s, then fades over 0.85 s, so each text stays claimed for
                // about 1.35 s.
                var newTweener =  damageTexts[i].transform.DOMoveY(_worldPosition.y + 1f, 0.5f, false);
                yield return new WaitUntil (() => { return !newTweener.IsPlaying (); } );

                newTweener =  damageTexts[i].DOFade(0.0f, 0.85f);
                yield return new WaitUntil (() => { return !newTweener.IsPlaying (); } );

                damageTexts[i].gameObject.SetActive(false);
                // Stops after one text is claimed, so each call uses at most one pool entry.
                yield break;
            }
        }
    }

    private IEnumerator MoveText(int _index, Vector3 _worldStart, Vector3 _worldEnd)
    {
        Vector3 screenStart = Vector3.one;
        Vector3 screenEnd = Vector3.one;

        damageTexts[_index].color = standardColor;
        float t = 0;

        while(t < 1f)
        {
            screenStart = camera.WorldToScreenPoint (_worldStart);
            screenEnd = camera.WorldToScreenPoint (_worldEnd);

            damageTexts[_index].transform.position = Vector3.Lerp (screenStart, screenEnd, t);
            t += Time.deltaTime;

            yield return null;
        }

        damageTexts[_index].gameObject.SetActive(false);
    }

    public void OnKeyCountChange(int _keyCount, int _amount)
    {
    }

    // DISPLAYING COIN COUNT ON PICKUP
    public void OnCoinCountChange(int _coinCount, int _amount)
    {
        // Coin losses and the zero-amount notice from Inventory.Awake are ignored, and coroutines
        // are only started while the object is active, since Unity cannot start them on an
        // inactive object.
        if(_amount > 0 && gameObject.activeInHierarchy)
        {
            StartCoroutine(DisplayTextCoroutine(player.transform.position, string.Format("+{0}", _amount), false));
        }
    }

    public void OnRetrievePowerup(Powerup_Data _data, bool _fromSave)
    {
    }

    public void OnExpCountChange(int _expCount, int _amount)
    {
    }
}
