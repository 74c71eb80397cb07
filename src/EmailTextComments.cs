using UnityEngine;
using System.Net.Mail;

/// <summary>
/// Sends a feedback message by e-mail through the SMTP server set in the inspector.
/// </summary>
public class EmailTextComments : MonoBehaviour {

	public string smtpServer = "";
	public int smtpPort = 25;
	public string fromAddress = "";
	public string toAddress = "";

	public void SendEmail(string message){

		// With no server set there is nowhere to send to.
		if (smtpServer == string.Empty) {
			Debug.LogWarning ("EmailTextComments: no SMTP server set, message not sent");
			return;
		}

		try {
			using (SmtpClient client = new SmtpClient (smtpServer, smtpPort)) {
				client.Send (fromAddress, toAddress, "Feedback", message);
			}
			Debug.Log ("EmailTextComments: message sent to " + toAddress);
		} catch (SmtpException e) {
			Debug.LogError ("EmailTextComments: " + e.Message);
		}
	}
}
