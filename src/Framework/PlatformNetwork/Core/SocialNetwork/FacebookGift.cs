/*
 * Describes a gift for a Facebook friend by id, type and quantity, and picks random gift types.
 * GetRandomGift unlocks more types as the level rises and calls RandomGift. RandomGift returns
 * Life 40% of the time and otherwise a type drawn uniformly from index 2 up to a level-based
 * maximum.
 */
using Framework.Utils;
using UnityEngine;

namespace Framework.PlatformNetwork.SocialNetwork
{
	public class FacebookGift
	{
	    public enum GiftType
	    {
	        None = 0,
	        Life,
	        MoreMovements,
	        Undo,
	        MoreTime,
	        ColorBomb,
	        MutantColor,
	        Shuffle,
            DelayBombs
	    }
		
		string _facebookId;
		GiftType _type;
		int _quantity;
		
		public FacebookGift (string facebookId, GiftType type, int quantity)
		{
			_facebookId = facebookId;
			_type = type;
			_quantity = quantity;
		}
		
		// Returns always an item to send it to a friend
		public static GiftType GetRandomGiftByFriend(string facebookId)
		{
            return GiftType.Life;
		}
		
		public static GiftType GetRandomGift(int currentLevel)
		{
		    // Levels 7 and below always get Life.
		    GiftType gift = GiftType.Life;  // Life by default
		
		    if( currentLevel > 42 )
		    {
               gift = RandomGift(8);
		    }
            else if( currentLevel > 30 )
            {
                gift = RandomGift(7);
            }
            else if( currentLevel > 23 )
            {
                gift = RandomGift(6);
            }
            else if( currentLevel > 19 )
            {
                gift = RandomGift(5);
            }
            else if( currentLevel > 12 )
            {
                // Example: level 15 passes the > 12 test, so RandomGift(4) gives Life 40% of the
                // time and MoreMovements, Undo or MoreTime 20% each.
                gift = RandomGift(4);
            }
            else if( currentLevel > 10 )
            {
                gift = RandomGift(3);
            }
		    else if( currentLevel > 7 )
		    {
		        gift = RandomGift(2);
		    }
			
			return gift;
		}

        private static GiftType RandomGift(int maxIndex)
        {
            // Random.Range with ints excludes its upper bound, so this gives 0 to 99 and the test
            // below matches 40 of the 100 values.
            int probability = Random.Range(0, 100);
            if( probability < 40 ) // 40% of the time return Life
            {
                return GiftType.Life;
            }
            
            // maxIndex + 1 makes maxIndex itself reachable; index 1 (Life) comes only from the
            // branch above, and None is never returned.
            int index = Random.Range(2, maxIndex+1);
            
            return (GiftType)index;
        }
		
		public string FacebookId
		{
			get { return _facebookId; }
		}
		
		public GiftType Type
		{
			get { return _type; }
		}
		
		public int Quantity
		{
			get { return _quantity; }
		}
	}
}
