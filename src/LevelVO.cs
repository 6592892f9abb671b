/*
 * Defines one level. fillData fills number, area, three star thresholds and a JSON properties
 * string, from either an AMF object or a positional JSON array. InitLevelData must run afterwards
 * to parse that string. A puzzle level gets goal percents, limits, tasks and scaled
 * CardProperties. A blitz level gets line and timing values. Other modes set only mode and
 * cards_deck.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Amf;
using SimpleJSON;

[Serializable]
public class LevelVO : BaseData
{
	public int number;
	public int area;

	public int[] stars;
	public string mode;
	public int cards_deck;
	public string properties;

	/* == Properties of the Blitz mode == */
	public int lines;
	public int cards_table;
	public int key_card_1;
	public int key_card_2;
	public int timelines;
	public int time_bonus;
	public int level_time;

	/* == Properties of the Saga mode == */
	public int i_b_moves;
	public int i_b_time;
	public int[] i_b_percent;
	public int[] i_b_strength;
	public List<int> tasks;
	public List<int> tasks_values;
	public int quantity_of_wood_pieces;
	public List<CardProperties> cards;

	public LevelVO()
	{
		// The fill code writes fixed indexes into these arrays: three stars, three percents and
		// two strengths.
		stars = new int[3];
		i_b_percent = new int[3];
		i_b_strength = new int[2];
		tasks = new List <int>();
		tasks_values = new List <int>();
		cards = new List <CardProperties>();
	}

	protected override void fillData(Amf3Object data)
	{
		this.number = (int)data["number"];
		this.area = (int)data["area"];

		Amf3Array arr_stars = (Amf3Array)Resolver.Resolve(data, "stars");

		this.stars[0] = (int)arr_stars.DenseArray[0];
		this.stars[1] = (int)arr_stars.DenseArray[1];
		this.stars[2] = (int)arr_stars.DenseArray[2];

		this.properties = (string)data["properties"];
	}

	protected override void fillData(JSONObject data)
	{
		// Expects [number, area, [s0, s1, s2], properties]. An entry of the wrong type is skipped.
		// Star entries past the third and array entries past the fourth are ignored. A non-array
		// input changes nothing.
		if(data.type == JSONObject.Type.ARRAY)
		{
			int cnt_of_i=0;
			foreach(var item in data.list)
			{
				switch(cnt_of_i)
				{
					case 0: //number of level
						if(item.type == JSONObject.Type.NUMBER)
						{
							number = int.Parse(item.ToString ());
						}
						break;
					case 1: //area of level
						if(item.type == JSONObject.Type.NUMBER)
						{
							area = int.Parse(item.ToString ());
						}
						break;
					case 2: //stars of level
						if(item.type == JSONObject.Type.ARRAY)
						{
							int cnt_of_n=0;
							foreach(var num in item.list)
							{
								switch(cnt_of_n)
								{
									case 0:
										stars[cnt_of_n] = int.Parse(num.ToString ());
										break;
									case 1:
										stars[cnt_of_n] = int.Parse(num.ToString ());
										break;
									case 2:
										stars[cnt_of_n] = int.Parse(num.ToString ());
										break;
								}
								cnt_of_n++;
							}
						}
						break;
					case 3: //property of level
						if(item.type == JSONObject.Type.STRING)
						{
							properties = item.str;
						}
						break;
				}
				cnt_of_i++;
			}
		}
	}

	public void InitLevelData()
	{
		string pr = this.properties;
		JSONNode properties_data = JSON.Parse(pr);

		//general data of each mode
		this.mode = NodeToString(properties_data["mode"]);

		this.cards_deck = int.Parse((string)properties_data["cards_deck"]);

		//param of saga level
		if(mode == "puzzle")
		{
			//percents
			this.i_b_percent[0] = int.Parse((string)properties_data["i_b_percent"][0]);
			this.i_b_percent[1] = int.Parse((string)properties_data["i_b_percent"][1]);
			this.i_b_percent[2] = int.Parse((string)properties_data["i_b_percent"][2]);

			//moves for passing saga level.
			this.i_b_moves = int.Parse((string)properties_data["i_b_moves"]);
			this.i_b_time = int.Parse((string)properties_data["i_b_time"]);

			this.i_b_strength[0] = int.Parse((string)properties_data["i_b_strength"][0]);
			this.i_b_strength[1] = int.Parse((string)properties_data["i_b_strength"][1]);

			// wood_pieces is optional and defaults to 0.
			if (properties_data["wood_pieces"] == null)
			{
				this.quantity_of_wood_pieces = 0;
			}
				else
			{
				this.quantity_of_wood_pieces = int.Parse((string)properties_data["wood_pieces"]);
			}

			// tasks and tasks_values are paired by index, so tasks_values needs at least as many
			// entries as tasks. Both lists, like cards, are appended to and never cleared, so each
			// call adds again.
			JSONArray arr = properties_data["tasks"].AsArray;
			
			for (int i = 0; i < arr.Count; i++)
			{
				this.tasks.Add(int.Parse((string)arr[i]));
				this.tasks_values.Add(int.Parse((string)properties_data["tasks_values"][i]));
			}
			
			// If no task has id 0, task 0 with value 0 is put in front. For example, tasks [2,5]
			// with values [10,3] become [0,2,5] and [0,10,3]. Tasks [0,3] stay as they are.
			bool add_gem = true;
			for (int j = 0; j < this.tasks.Count; j++)
			{
				if (this.tasks[j] == 0)
				{
					add_gem = false;
				}
			}
			if (add_gem)
			{
				//Add gem because of <Task.gem = 0, // Don't change this data. It used for saving and load client data.>
				this.tasks.Insert(0, 0);
				this.tasks_values.Insert(0, 0);
			}
			
			JSONArray arr_cards = properties_data["cards"].AsArray;

			for(int i=0; i<arr_cards.Count; i++)
			{
				CardProperties cp = new CardProperties();
				cp.goal = false;

				// Each card is a positional array: 1 is x, 2 is y, 3 is rotation, 4 is face up, 5
				// is activated, 6 is child ids, 7 is depth and 8 is the special property.
				cp.depth = int.Parse((string)arr_cards[i][7]);
				cp.activated = bool.Parse((string)arr_cards[i][5]);
				cp.face_up = bool.Parse((string)arr_cards[i][4]);
				// x is floor(raw / 1.1) + 2 + card_width / 2 - 400, and y is -raw + 280 -
				// card_height / 2. Both are then scaled by dialogsMulty. For example, raw x 0
				// gives card_width / 2 - 398 before scaling.
				cp.iks = Mathf.Floor(int.Parse((string)arr_cards[i][1]) / 1.1f) + 2f + AppConfig.Instance.card_width / 2f - 400;
				cp.iks *= AppConfig.Instance.dialogsMulty;
				cp.igrek = -1 * int.Parse((string)arr_cards[i][2]) + 80 - AppConfig.Instance.card_height / 2f + 200;
				cp.igrek *= AppConfig.Instance.dialogsMulty;
				cp.rot = int.Parse((string)arr_cards[i][3]);

				JSONArray childs = arr_cards[i][6].AsArray;
				cp.childs_ids = new List<int>();
				for(int j=0; j<childs.Count; j++)
				{
					// The regex strips every character that is not a word character, dot or
					// underscore, so "12" in quotes becomes 12. A null entry is skipped, and any
					// other unparsable entry is logged and skipped.
					string crop = System.Text.RegularExpressions.Regex.Replace(childs[j].ToString(), @"[^\w\._]", string.Empty);
					if(crop != "null")
					{
						try 
						{
							cp.childs_ids.Add(int.Parse(crop));
						} 
						catch (Exception)
						{
							Debug.LogError("Parsing Error in [InitLevelData]: "+childs[j].ToString());
						}
					}
				}

				string prop = arr_cards[i][8].ToString();
				// The quotes at both ends are dropped before matching. An unmatched value leaves
				// every flag at its default, with goal false.
				prop = prop.Substring(1, prop.Length-2);
				if(prop == "wax") cp.wax_mode = true;
				else if(prop == "wax_cure") cp.wax_cure = true;
				else if(prop == "infected") cp.infected_mode = true;
				else if(prop == "infected_cure") cp.infected_cure = true;
				else if(prop == "sand") cp.sand_mode = true;
				else if(prop == "sand_cure") cp.sand_cure = true;
				else if(prop == "ice") cp.ice_mode = true;
				else if(prop == "ice_cure") cp.ice_cure = true;	
				else if(prop == "cobweb") cp.cobweb_mode = true;	
				else if(prop == "goal") cp.goal = true;	
				else if(prop == "wild") cp.wild_card = true;		
				else if(prop == "wood") cp.wood_mode = true;	

				cards.Add(cp);
			}
		}
		else if (mode == "blitz")
		{
			// Blitz levels read seven integer settings and no tasks or cards.
			this.lines = int.Parse((string)properties_data["lines"]);
			this.cards_table = int.Parse((string)properties_data["cards_table"]);
			this.key_card_1 = int.Parse((string)properties_data["key_card_1"]);
			this.key_card_2 = int.Parse((string)properties_data["key_card_2"]);
			this.timelines = int.Parse((string)properties_data["timelines"]);
			this.time_bonus = int.Parse((string)properties_data["time_bonus"]);
			this.level_time = int.Parse((string)properties_data["level_time"]);
		}
	}

	private string NodeToString(JSONNode node)
	{
		string tmp_str = node.ToString();
		// Drops the first and last character, so a serialized "puzzle" becomes puzzle. The text
		// must be at least two characters long.
		tmp_str = tmp_str.Substring(1,tmp_str.Length-2);
		return tmp_str;
	}
}
