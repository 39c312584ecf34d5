/*
 * Collects network callbacks into a queue and handles them one at a time in Update, passing each
 * to the game's managers. Awake sets up networking and gives itself to the props, ticket and user
 * managers so they can send requests. OnEnable subscribes dataCallback to many client events, plus
 * the connect and disconnect hooks, and OnDisable removes them. Callbacks only add to messageList,
 * and Update takes the first entry and dispatches it by cid. Cid -100 is a local connection-status
 * message whose sid shows or hides the disconnect window.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using YZSocket;
using SYNEVAN;
using YZ.MVC;
using YZSocket.Event;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using UnityEngine.UI;

public class GameDataReciver : AbstractNetCallback
{

	public GameObject disconectWin;

	private GameScript game;

	/// <summary>
	/// Keeps handlers from being added twice when OnEnable runs again without a matching OnDisable.
	/// </summary>
	bool bInitDelegate = false;

	/// <summary>
	/// First-in, first-out queue: callbacks add to the end, Update removes from the front, and
	/// clear() drops everything still waiting.
	/// </summary>
	private List<Message> messageList = new List<Message>();

	/// <summary>
	/// Latest pause state, copied onto each incoming message so that handlers such as useProps can
	/// tell it arrived while the app was paused.
	/// </summary>
	private bool isPause=false;

	void Awake(){
		// Unity runs Awake before OnEnable, so network setup happens before addDelegate subscribes
		// to sclient.
		initNetWork();
	
		
		// GameScript must be on this same GameObject, because its managers are given a
		// back-reference here.
		game=transform.GetComponent<GameScript>();

		game.propsMgr.net=this;

		game.ticketMgr.net=this;

		game.userMgr.net=this;
	}
	
	void OnEnable()
	{
		addDelegate();
	}
	
	void OnDisable()
	{
		removeDelegate();
	}
	
	private void addDelegate(){
		if(!bInitDelegate){
			bInitDelegate = true;
			sclient.CallBack_Sell_Gift_Event += dataCallback;
			sclient.CallBack_Send_Gift_Event += dataCallback;
			sclient.CallBack_Purchase_Props_Event += dataCallback;
			sclient.CallBack_reconnect_Event += dataCallback;
			sclient.CallBack_ticket_win_Event += dataCallback;
			sclient.CallBack_Assets_Event += dataCallback;
			sclient.CallBack_win_lottery_Event += dataCallback;
			sclient.CallBack_Use_Props_Event += dataCallback;
			sclient.CallBack_Ticket_Event += dataCallback;
			sclient.CallBack_User_And_Gift_Info_Event += dataCallback;
			sclient.CallBack_Friend_Event +=dataCallback;
			sclient.CallBack_Enemy_Event +=dataCallback;
			sclient.CallBack_PlaysituationList_Event +=dataCallback;
			sclient.CallBack_TicketRecords_Event += dataCallback;
			Constant.callBack_Connect += connectCallback;
			Constant.callBack_Disconnect += disconnectCallback;
		}
	}
	
	private void removeDelegate(){
		if(bInitDelegate){
			sclient.CallBack_Sell_Gift_Event -= dataCallback;
			sclient.CallBack_Send_Gift_Event -= dataCallback;
			sclient.CallBack_game_Event -= dataCallback;
			sclient.CallBack_Purchase_Props_Event -= dataCallback;
			sclient.CallBack_reconnect_Event -= dataCallback;
			sclient.CallBack_ticket_win_Event -= dataCallback;
			sclient.CallBack_Assets_Event -= dataCallback;
			sclient.CallBack_win_lottery_Event -= dataCallback;
			sclient.CallBack_Use_Props_Event -= dataCallback;
			sclient.CallBack_Ticket_Event -= dataCallback;
			sclient.CallBack_User_And_Gift_Info_Event -= dataCallback;
			sclient.CallBack_Friend_Event -=dataCallback;
			sclient.CallBack_Enemy_Event -=dataCallback;
			sclient.CallBack_PlaysituationList_Event -=dataCallback;
			sclient.CallBack_TicketRecords_Event -= dataCallback;
			Constant.callBack_Connect -= connectCallback;
			Constant.callBack_Disconnect -= disconnectCallback;
			bInitDelegate = false;
		}
	}

	public void connectCallback(bool success,Erro_Socket error, string exception){
		// A connect failure queues sid 0 only for CONNECT_CONNECED_ERROR, and success queues sid
		// 1. Other failures queue nothing.
		if(!success&&error == Erro_Socket.CONNECT_CONNECED_ERROR){
			messageList.Add(new Message(-100,0,null));
		}else if(success){
			messageList.Add(new Message(-100,1,null));
		}
	}

	public void disconnectCallback(bool success,Erro_Socket error, string exception){

	}

	public void dataCallback(Message message){
		message.isPause=isPause;
		messageList.Add(message);
	}
	
	void OnApplicationPause(bool isPause) {
		this.isPause = isPause;
		if(!isPause){
			
			// On resume, the connection is checked because it may have dropped while the app was
			// in the background.
			sclient.checkConn();
		}
	}
	
	public long getTimeSecond(){
		DateTime time =DateTime.Now;
	
		// Seconds since local midnight, for example 13:05:07 gives 13*3600 + 5*60 + 7 = 47107.
		return time.Hour * 60 * 60 + time.Minute * 60 + time.Second; 
	}
	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {

		// Handles at most one message per frame, so a burst of five messages takes five frames.
		if(messageList.Count>0){
			try{
				Message msg = messageList[0];
				// The message is removed before processing, so one that throws is logged and
				// dropped rather than retried every frame.
				messageList.RemoveAt(0);
				if( msg != null ){
					dataCallbackProcess(msg);
				}
			}catch(System.Exception ex){
				YZDebug.Log(ex.ToString());
			}
		}
	}

	private void dataCallbackProcess(Message msg){
		// Status messages carry null data, so they must return before getJData is called.
		if( msg.cid==-100){
			netProcess(msg);
			return;
		}
		
		JsonData jData =  msg.getJData();
		
		int code = ConvertUtil.ToInt32(jData["code"]);
		// For code -99, a crystal room shows a tip, with a longer text when the request was
		// betsAll. Other rooms open noGoldMgr, passing whether gold is nonzero. Returning here
		// skips the dispatch below.
		if( code== -99){//余额不足
			if(game.scoreMgr.isCrystalRoom()){
				TipsWidget.showTip(msg.cid==(int)Constant.GameCid.betsAll_10011?"您的金币不足！这可能是在对方全押后，您进行了消耗金币的操作！":"您的金币不足");
			}else{
				game.noGoldMgr.showIt(game.users[0].gold!=0);
			}
			game.loaded();
			return;
		}
		// Code -93 shows the same notice but still falls through to the switch.
		if(code== -93){
			if(game.scoreMgr.isCrystalRoom()){
				TipsWidget.showTip("您的金币不足");
			}else{
				game.noGoldMgr.showIt(game.users[0].gold!=0);
			}
		}

		// Cids not listed here, including 3015, are ignored.
		switch( msg.cid ){
			case 3015:{
				break;
			}
			case (int)REQ_COMMANDS.SC_BUY_PROPS:{
				game.propsMgr.buyProps(msg.getJData());
				break;
			}
			case (int)MAJIANG_CMD.SC_GAME_USE_PROP:{
				game.propsMgr.useProps(msg.getJData(),msg.isPause);
				break;
			}
			case (int)REQ_COMMANDS.SC_BAG:{
				game.propsMgr.showByData(msg.getJData());
				break;
			}
			case (int)REQ_COMMANDS.SC_TICKET:{
				game.ticketMgr.bet(msg.getJData());
				
				break;
			}
			case (int)REQ_COMMANDS.SC_REG_TICKET_SCREEN:{
				game.ticketMgr.bind(msg.getJData());
				
				break;
			}
			case 103:{
				game.ticketMgr.reData(msg.getJData());
				
				break;
			}
			case 106:{
				game.ticketMgr.ticketWin(msg.getJData());
				break;
			}
			case 3005:{
				game.userMgr.sellGift(msg.getJData());
				break;
			}
			case 2002:{
				game.userMgr.addFriends(msg.getJData());
				break;
			}
			case 3013:{
				game.userMgr.sendGift(msg.getJData());
				break;
			}
			case 3014:{
				game.userMgr.showWin(msg.getJData());
				break;
			}
			case 999:{
				reConnectCallback(msg.getJData());
				break;
			}
		default:break;
		}
	}
	
	public void reInitNetWork(){
		initNetWork();
	}
	
	public void reconnectNetWork(){
		disconectWin.gameObject.SetActive(false);
		sclient.reconnect();
	}
	
	
	public void checkConn(){
		sclient.checkConn();
	}
	
	
	public int send(int commandId, Hashtable data){

		// Re-runs network setup when there is no client, then returns the client's send result.
		if( sclient == null ){
			reInitNetWork();
		}
		
		return sclient.send(commandId,data);
	}
	public void clear(){
		messageList.Clear();
	}
	
	public void netProcess(YZSocket.Message msg){
		// Both outcomes call game.loaded to end a loading state such as the one started in
		// Click_doReConnect_Callback.
		if( msg.sid == 0 ){
			disconectWin.gameObject.SetActive(true);
			game.loaded();
		}else if( msg.sid== 1 ){
			disconectWin.gameObject.SetActive(false);
			game.loaded();
		}
	}

	public void reConnectCallback(JsonData data){
		// In a room, the game is rebuilt from the server data. Otherwise the player leaves the
		// game.
		if(ConvertUtil.ToBoolean(data["inRoom"])){
			disconectWin.gameObject.SetActive(false);
			game.initGame(data,true);
			game.loaded();
		}else{
			game.exitGame();
		}
	}

	public void Click_doReConnect_Callback(){
		game.loading();

		initNetWork();
	}


	public override void netError()
	{
		
	}
}
