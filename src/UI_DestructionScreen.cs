/*
 * Yes/No confirmation dialog created lazily from the Canvas_DestructionScreen prefab in Resources.
 * Configure shows it with a message and a listener. Either button notifies that listener once,
 * clears it and hides the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UI_DestructionScreen : AppBase
{
    private static UI_DestructionScreen instance;
    public static UI_DestructionScreen Instance
    {
        get
        {
            if (instance == null)
            {
                // Creates the dialog on first access, and again if the previous one was destroyed,
                // because Unity's null check is true for destroyed objects.
                instance = ((GameObject)Instantiate(Resources.Load("Canvas_DestructionScreen"))).GetComponent<UI_DestructionScreen>();
            }

            return instance;
        }
    }

    [SerializeField]
    private Button buttonNo;

    [SerializeField]
    private Button buttonYes;

    [SerializeField]
    private TextMeshProUGUI descriptionText;

    private IListenToDestructionScreen listenerInterface;
    private string callBack;

    public void Configure(string _text, IListenToDestructionScreen _interface)
    {
        gameObject.SetActive(true);

        listenerInterface = _interface;

        descriptionText.SetText(_text);
    }

    private void Awake()
    {
        buttonYes.onClick.AddListener(() =>
        {
            if (listenerInterface != null)
                listenerInterface.OnAccept();

            // Cleared so that a later click without a new Configure call notifies no one.
            listenerInterface = null;

            gameObject.SetActive(false);
        });

        buttonNo.onClick.AddListener(() =>
        {
            if (listenerInterface != null)
                listenerInterface.OnDecline();

            listenerInterface = null;

            gameObject.SetActive(false);
        });
    }
}
