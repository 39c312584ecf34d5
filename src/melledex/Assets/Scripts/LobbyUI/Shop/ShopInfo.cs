/*
 * Holds three shop catalogues in one lazily created shared instance: score items, props and gold
 * offers. Each add…ByJson method takes a JSON array token, clears its list and rebuilds it from
 * the array's objects. Objects missing a required key are skipped. The count and get methods read
 * a list by index and return null when the index is out of range. A null token returns before
 * clearing, so the previous list stays.
 */
using UnityEngine;
using System.Collections;

namespace SYNEVAN
{
	/// <summary>
	/// One props entry, filled from the id, resid, type and price keys.
	/// </summary>
	public class PropsItem
	{
		public int		id = 0;
		public int		resId = 0;
		public int		resType = 0;
		public long		price = 0;
	}
	
	/// <summary>
	/// One gold offer, filled from the crystal, gold and pregold keys.
	/// </summary>
	public class OfficalGoldItem
	{
		public long crystal = 0;
		public long gold = 0;
		public long preGold = 0;
	}

	public class ShopInfo
	{
		private ArrayList scoreList = new ArrayList();			 
		private ArrayList propsList = new ArrayList();
		private ArrayList goldList = new ArrayList ();
		
		
		private static ShopInfo _instance = null;

		/// <summary>
		/// Created on the first call and reused after that.
		/// </summary>
		public static ShopInfo getInstance()
		{
			if (_instance == null) {
				_instance = new ShopInfo ();
			}
			return _instance;
		}

		public void addScoreInfoByJson(Newtonsoft.Json.Linq.JToken oValue)
		{
			if(oValue == null)
			{
				return;
			}
			
			scoreList.Clear();
			
			// The token is re-serialized and parsed as an array. A token that is not a JSON array
			// makes Parse throw.
			Newtonsoft.Json.Linq.JArray arrayData = Newtonsoft.Json.Linq.JArray.Parse( oValue.ToString() ); 
			for(int i=0;i<arrayData.Count;i++)
			{
				
				Newtonsoft.Json.Linq.JObject data = Newtonsoft.Json.Linq.JObject.Parse(arrayData[i].ToString());

				ScoreItem info = new ScoreItem();
				
				// The oValue parameter is reused as the out target for each key. A missing id,
				// price or resid skips the entry.
				if(data.TryGetValue( "id" , out oValue ))
				{
					info.id = int.Parse( oValue.ToString() );
				}
				else
				{
					continue;
				}
				
				if(data.TryGetValue( "price" , out oValue ))
				{
					info.price = long.Parse( oValue.ToString() );
				}
				else
				{
					continue;
				}
				
				if(data.TryGetValue( "resid" , out oValue ))
				{
					info.resId = int.Parse( oValue.ToString() );
				}
				else
				{
					continue;
				}
				
				// An entry is added only once type is found. For example,
				// {"id":1,"price":10,"resid":2} is dropped.
				if(data.TryGetValue( "type" , out oValue ))
				{
					info.resType = int.Parse( oValue.ToString() );
					
					scoreList.Add( info );
				}
			}
		}

		public int getScoreItemCount()
		{
			if (scoreList != null) {
				return scoreList.Count;
			}
			return 0;
		}

		public ScoreItem getScoreItem(int nIndex)
		{
			// With 3 items, index 3 or -1 returns null.
			if (nIndex < 0 || nIndex >= getScoreItemCount()) {
				return null;
			}
			return ((ScoreItem)scoreList [nIndex]);
		}

		/// <summary>
		/// Follows the same key rules as the score parse but builds PropsItem entries.
		/// </summary>
		public void addPropsInfoByJson(Newtonsoft.Json.Linq.JToken oValue)
		{
			if(oValue == null)
			{
				return;
			}

			propsList.Clear();
			
			Newtonsoft.Json.Linq.JArray arrayData = Newtonsoft.Json.Linq.JArray.Parse( oValue.ToString() ); 
			for(int i=0;i<arrayData.Count;i++)
			{

				Newtonsoft.Json.Linq.JObject data = Newtonsoft.Json.Linq.JObject.Parse(arrayData[i].ToString());
				PropsItem info = new PropsItem();
				
				if(data.TryGetValue( "id" , out oValue ))
				{
					info.id = int.Parse( oValue.ToString() );
				}
				else
				{
					continue;
				}
				
				if(data.TryGetValue( "price" , out oValue ))
				{
					info.price = long.Parse( oValue.ToString() );
				}
				else
				{
					continue;
				}
				
				if(data.TryGetValue( "resid" , out oValue ))
				{
					info.resId = int.Parse( oValue.ToString() );
				}
				else
				{
					continue;
				}
				
				if(data.TryGetValue( "type" , out oValue ))
				{
					info.resType = int.Parse( oValue.ToString() );
					
					propsList.Add( info );
				}
			}
		}

		public int getPropsItemCount()
		{
			if (propsList != null) {
				return propsList.Count;
			}
			return 0;
		}

		public PropsItem getPropsItem(int nIndex)
		{
			if (nIndex < 0 || nIndex >= getPropsItemCount()) {
				return null;
			}
			return ((PropsItem)propsList [nIndex]);
		}

		public void addGoldInfoByJson (Newtonsoft.Json.Linq.JToken oValue)
		{
			if (oValue == null) {
				return;
			}
			
			goldList.Clear ();
			
			Newtonsoft.Json.Linq.JArray arrayData = Newtonsoft.Json.Linq.JArray.Parse (oValue.ToString ()); 
			for (int i = 0; i < arrayData.Count; i++) {
				
				Newtonsoft.Json.Linq.JObject data = Newtonsoft.Json.Linq.JObject.Parse (arrayData [i].ToString ());
				OfficalGoldItem info = new OfficalGoldItem ();
				
				if (data.TryGetValue ("crystal", out oValue)) {
					// crystal and gold are parsed as int and then widened to long, so text outside
					// the int range throws. pregold is parsed directly as a 64-bit value.
					info.crystal = int.Parse (oValue.ToString ());
				} else {
					continue;
				}
				
				if (data.TryGetValue ("gold", out oValue)) {
					info.gold = int.Parse (oValue.ToString ());
				} else {
					continue;
				}
				
				// A missing pregold drops the entry after crystal and gold are already parsed.
				if (data.TryGetValue ("pregold", out oValue)) {
					info.preGold = System.Convert.ToInt64(oValue.ToString ());
					
					goldList.Add (info);
				}
			}
		}

		public int getGoldItemCount ()
		{
			if (goldList != null) {
				return goldList.Count;
			}
			return 0;
		}
		
		public OfficalGoldItem getGoldItem (int nIndex)
		{
			if (nIndex < 0 || nIndex >= getGoldItemCount ()) {
				return null;
			}
			return ((OfficalGoldItem)goldList [nIndex]);
		}

		void Start()
		{
		
		}
		
		void Update()
		{
		
		}
	}
	
}
