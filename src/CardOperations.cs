/// <summary>
/// Rules between card faces.
/// </summary>
public class CardOperations {

	/// <summary>
	/// Two faces pair when their ranks are one apart. The ranks wrap, so King and Ace pair too.
	/// </summary>
	public bool CompareCards(string face_a, string face_b){
		int diff = Rank(face_a) - Rank(face_b);
		if(diff == 1 || diff == -1 || diff == 12 || diff == -12){
			return true;
		}
		return false;
	}

	//A is 1, "2".."10" are themselves, J 11, Q 12, K 13.
	int Rank(string face){
		if(face == "A") return 1;
		if(face == "J") return 11;
		if(face == "Q") return 12;
		if(face == "K") return 13;
		return int.Parse(face);
	}
}
