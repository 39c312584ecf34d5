/*
 * Hooks a button click to a chat widget and opens its message view. The click does nothing until
 * setChatWidget has been given a widget.
 */
using UnityEngine;

public class CustomServiceItem: MonoBehaviour
{
    public UIButton btnContact;

    public MyChatDetailScript chatMgr;

    void Start()
    {
        EventDelegate contact = new EventDelegate(this, "contactToCustomService");
        btnContact.onClick.Add(contact);
    }

    public void setChatWidget( MyChatDetailScript chatWidget )
    {
        chatMgr = chatWidget;
    }

    private void contactToCustomService()
    {
        if (chatMgr != null)
        {
            chatMgr.showMessageView(0 , 1);
        }
    }
}
