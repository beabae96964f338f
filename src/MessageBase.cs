using UnityEngine;

//Basic structure of message sent via MessageBroker
public class MessageBase
{
	/// <summary>
	/// data2 is optional and stays null when not given.
	/// </summary>
	public MessageBase(MonoBehaviour sender, int id, object data = null, object data2 = null){
		this.sender = sender;
		this.id = id;
		this.data = data;
		this.data2 = data2;
	}

	//Factory method returning new object of MessageBase type
	//Params: sender - sender object; id - message id; data - transferred data; data2 - for transferring additional data (optional)
	public static MessageBase Create(MonoBehaviour sender, int id, object data = null, object data2 = null)
	{
		return new MessageBase (sender, id, data, data2);
	}

	//Encapsulated fields:
	public MonoBehaviour sender { get; private set;}//sender of Message
	/// <summary>
	/// Listeners tell messages apart only by this id, and each one casts data to the type its id
	/// implies.
	/// </summary>
	public int id { get; private set;} //message id (described in MessageData)
	public object data { get; private set;} //data to transfer
	public object data2 { get; private set; } //additional data to transfer
}
