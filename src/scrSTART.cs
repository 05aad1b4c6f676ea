/*
 * Startup screen that loads a news field from the cloud, scales its sprites to the screen, then
 * fades the background from black to white and back before loading the MAIN level. The news string
 * read in Start is shown by FadeInFinish, and each tween's finish handler starts the next step.
 */
using System;
using UnityEngine;

public class scrSTART : MonoBehaviour {

	private OTSprite start;
	private OTSprite logo;
	private OTTextSprite txtRus;

	private string news;

	/// <summary>
	/// Accepts a server certificate only when SSL reports no policy errors.
	/// </summary>
	public static bool Validator(System.Object sender,   System.Security.Cryptography.X509Certificates.X509Certificate certificate,   System.Security.Cryptography.X509Certificates.X509Chain chain,   System.Net.Security.SslPolicyErrors sslPolicyErrors)  {  			return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None; }  
	private void Start () {


		System.Net.ServicePointManager.ServerCertificateValidationCallback =   Validator; 
		try{
			GXGame.InitCloud();

			news = GXGame.loadField("game_news","game_id","any","news");
			if (news!=GXGame.NIL){
				Debug.Log(news);
				Debug.Log(CUI.er(news));
			}
		}catch(System.Exception e){
			// Any failure is only logged, so startup continues with news possibly unset.
			Debug.Log(e.ToString());
		}


		// Runs before the sizing below, which reads CUI.kx and CUI.ky.
		CUI.Init(Screen.width,Screen.height);

		start = OT.ObjectByName("sprStart") as OTSprite;
		start.size = new Vector2(Screen.width,Screen.height);
		start.position = new Vector2(0,0);

		logo = OT.ObjectByName("sprLogo") as OTSprite;
		logo.position = new Vector2(0,-200*CUI.ky);
		logo.size = new Vector2(logo.size.x*CUI.kx,logo.size.y*CUI.ky);
		logo.visible = false;

		txtRus = OT.ObjectByName("txtRUS") as OTTextSprite;
		txtRus.size = new Vector2(txtRus.size.x*CUI.kx,txtRus.size.y*CUI.ky);
		// Logo and text stay hidden until the fade-in ends.
		txtRus.visible = false;


		start.tintColor = new Color(0,0,0);
		// A seven-second fade from black to white. FadeInFinish then shows the text and fades back
		// out.
		OTTween tween = new OTTween(start,7f,OTEasing.Linear)
			.Tween("tintColor",new Color(1,1,1), OTEasing.Linear);
		tween.onTweenFinish = FadeInFinish;

	}
	void FadeInFinish(OTTween finished){
		string txt ="НОВОСТИ news.example\n\n"+CUI.er(news);
		// Each '|' in the news becomes a line break.
		txt = txt.Replace('|','\n');
		txtRus.text = CUI.r2u(txt);
		txtRus.visible = true;
		logo.visible = true;
		
		OTTween tween = new OTTween(start,7f,OTEasing.Linear)
			.Tween("tintColor",new Color(0,0,0), OTEasing.Linear);
		tween.onTweenFinish = FadeOutFinish;




	}
	void FadeOutFinish(OTTween tween){
		Application.LoadLevel("MAIN");
	}
	private void  Update () {

	}

}
