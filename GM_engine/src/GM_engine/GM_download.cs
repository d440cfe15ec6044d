/*
 * Turns map tile requests from many sources into download jobs and puts them on a GM_fifo queue
 * kept in BaseLayer. ToOnline must run first: it sets the cache root, starts CheckConnect on a
 * background thread and creates the queue. Add methods called before that fail inside their try
 * blocks and queue nothing. Each Add method builds a DS whose filePath is the local cache file and
 * whose nameFile is the remote URL, creates the target directory, then enqueues it. All sources
 * share the rotating server index it, and CheckConnect fills the proxy and cookie fields that
 * later requests read.
 */
using System;
using System.Threading;
namespace GM_engine{
	public class GM_download
	{
		public GM_control gmc;
		/// <summary>
		/// Server index shared by every Add method that rotates; it is reset to 0 when above 3, so
		/// only indices 0 to 3 are read. A Url_ array with fewer than four entries throws
		/// IndexOutOfRange, which the surrounding catch swallows, so that tile is silently not
		/// queued.
		/// </summary>
		private int it=0;
		/// <summary>
		/// Either empty or "&amp;cookie=" followed by the token that CheckConnect extracted; it is
		/// appended only to GoogleSat URLs. It stays empty until the background check finishes.
		/// </summary>
		private string cooki="";
		public GM_fifo BaseLayer;
		
		private bool isProxy=false;
		private System.Net.WebProxy myProxy;
		
		private string MapPath;
		// Path and query of the GIS server's tile page; the host comes from settings.GisServerIP.
		private string GisServUrl = "/MapServer/default.aspx?";
		
		/// <summary>
		/// updateList gates the refresh-list download in CheckConnect; verList is the version that
		/// a downloaded list must exceed before it replaces the cached copy.
		/// </summary>
		private bool RefreshForMe=false;
		private bool updateList=false;
		private int verList=0;
		
		/// <summary>
		/// ChangeMap and ClearAll only forward to the queue, and do nothing before ToOnline has
		/// created it.
		/// </summary>
		public void ChangeMap(){
			if (BaseLayer != null){
				BaseLayer.ChangeMap();
			}
		}
		public void ClearAll(){
			if (BaseLayer != null){
				BaseLayer.ClearAll();
			}
		}
		public void ToOnline(){
			MapPath=gmc.settings.CacheDir;
			
			// The check thread is a background thread, so it does not keep the process alive. It
			// does not touch BaseLayer, so the queue can be created after the thread starts.
			ThreadStart threadStart = new ThreadStart(CheckConnect);
			Thread MyThread = new Thread(threadStart);
			MyThread.IsBackground=true;
			MyThread.Start();
			
			
			// запуск очереди.
			BaseLayer=new GM_fifo(gmc);
		}
		/// <summary>
		/// Runs two independent try blocks. A failed cookie fetch only leaves cooki empty and does
		/// not stop the refresh-list step.
		/// </summary>
		void CheckConnect(){
			try{
				string url = "http://maps.google.com/";
				
				
				isProxy=gmc.settings.isProxy;
				if(isProxy&&gmc.settings.isProxyAuth){
					// настройки прокси для авторизации.
					System.Net.NetworkCredential myNetworkCredential = new System.Net.NetworkCredential();
					myNetworkCredential.Password=gmc.settings.proxyPass;
					myNetworkCredential.UserName=gmc.settings.proxyLogin;
					// With authentication the proxy address is passed as "ip:port", local
					// addresses bypass it, and the login and password go in as credentials.
					myProxy=new System.Net.WebProxy(gmc.settings.proxyIP+":"+gmc.settings.proxyPort,true,null,myNetworkCredential);
				}
				// The non-short-circuit & gives the same result as && here because both operands
				// are plain bools.
				if(isProxy&!gmc.settings.isProxyAuth){
					myProxy=new System.Net.WebProxy(gmc.settings.proxyIP,gmc.settings.proxyPort);
				}
				if(!isProxy){
					myProxy=null;
				}
				
				System.Net.HttpWebRequest myHttpWebRequest = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);
				// Without a proxy setting the request's Proxy is left at its default rather than
				// set to null.
				if(isProxy){myHttpWebRequest.Proxy=myProxy;}
				System.Net.HttpWebResponse	myHttpWebResponse = (System.Net.HttpWebResponse)myHttpWebRequest.GetResponse();
				System.IO.StreamReader myStreamReader = new System.IO.StreamReader(myHttpWebResponse.GetResponseStream());
				string bodyPage=myStreamReader.ReadToEnd();

				string Cookie;
				// Takes 128 characters starting at the marker. If the marker is missing, IndexOf
				// returns -1, or if fewer than 128 characters remain, Substring throws and the
				// catch leaves cooki empty.
				Cookie=bodyPage.Substring(bodyPage.IndexOf("_mSatelliteToken"),128);
				// Keeps the text after the first quote and then cuts at the next quote. For
				// example, `_mSatelliteToken = "abc";x` becomes `abc";x` and then `abc`.
				Cookie=Cookie.Substring(Cookie.IndexOf('"')+1,Cookie.Length-Cookie.IndexOf('"')-1);
				Cookie=Cookie.Substring(0,Cookie.IndexOf('"'));
				
				cooki="&cookie="+Cookie;
			}catch{cooki="";}
			
			try{
				if(!updateList){return;}
				System.Net.WebClient client = new System.Net.WebClient();
				// Passes the proxy chosen above, null when none is set, to the refresh download.
				client.Proxy=myProxy;
				string temp=System.IO.Path.GetTempFileName();
				// The list is first downloaded to a fresh temp file, so the cached refresh.gm is
				// touched only if the new version wins.
				client.DownloadFile("http://203.0.113.10/WebServer/refresh.gm",temp);
				if(System.IO.File.Exists(temp)){
					try{
						int newver=verList;
						System.IO.StreamReader reader = new System.IO.StreamReader(temp);
						while(!reader.EndOfStream)
						{
							string line=reader.ReadLine();
							string[] data=line.Split('=');
							// Any line containing "ver" sets newver to the text after its first
							// '=', so the last such line wins. A parse failure drops into the
							// catch, which logs it.
							if(line.IndexOf("ver")!=-1)
							{
								newver=int.Parse(data[1]);
							}
						}
						reader.Close();
						// Only a strictly higher version replaces the cached list. File.Delete
						// does not throw when the file is absent, so the first download can also
						// be moved into place.
						if(newver>verList)
						{
							System.IO.File.Delete(gmc.settings.CacheDir+"\\refresh.gm");
							System.IO.File.Move(temp,gmc.settings.CacheDir+"\\refresh.gm");
							System.Windows.Forms.MessageBox.Show("Обновлены версии карт. Необходим перезапуск карты.");
						}
					}catch(Exception e){logg.log("refresh.gm: "+e.Message);}
				}
			}catch{}
		}
		
		
		public string[] Url_GoogleMap;
		public void AddGoogleSat(string url,int level){
			try{
				DS tds=new DS();
				tds.filePath=MapPath+"\\GoogleSat\\"+level.ToString("D2")+@"\"+url+".jpg";
				if(it>3){it=0;}
				tds.nameFile=Url_GoogleSat[it++]+cooki+"&"+url;
				try{
					System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(tds.filePath));
				}catch{}
				BaseLayer.Add(tds);
			}catch{}
		}
		public string[] Url_GoogleOvl;
		/// <summary>
		/// Same scheme as AddGoogleSat, but stored as .png and with url appended directly, without
		/// the cookie.
		/// </summary>
		public void AddGoogleMap(string url,int level){
			try{
				DS tds=new DS();
				tds.filePath=MapPath+"\\GoogleMap\\"+level.ToString("D2")+@"\"+url+".png";
				if(it>3){it=0;}
				tds.nameFile=Url_GoogleMap[it++]+url;
				try{
					System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(tds.filePath));
				}catch{}
				BaseLayer.Add(tds);
			}catch{}
		}
		public string[] Url_GoogleSat;
		public void AddGoogleOvl(string url,int level){
			try{
				DS tds=new DS();
				tds.filePath=MapPath+"\\GoogleOvl\\"+level.ToString("D2")+@"\"+url+".png";
				if(it>3){it=0;}
				tds.nameFile=Url_GoogleOvl[it++]+url;
				try{
					System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(tds.filePath));
				}catch{}
				BaseLayer.Add(tds);
			}catch{}
		}
		
		
		
		
		// OpenStreetMap Mapnik
		public string[] Url_OSM_Mapnik;
		/// <summary>
		/// Here url serves both as the relative cache path and as the URL tail, so its own
		/// directory parts decide the cache folder; level is not used.
		/// </summary>
		public void AddOSM_Mapnik(string url,int level){
			try{
				DS tds=new DS();
				tds.filePath=MapPath+@"\OSM_Mapnik\"+url;
				if(it>3){it=0;}
				tds.nameFile=Url_OSM_Mapnik[it++]+url;
				try{
					System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(tds.filePath));
				}catch{}
				BaseLayer.Add(tds);
			}catch{}
		}
		// OpenStreetMap Osmarender
		public string[] Url_OSM_Osmarender;
		public void AddOSM_Osmarender(string url,int level){
			try{
				DS tds=new DS();
				tds.filePath=MapPath+@"\OSMarender\"+url;
				if(it>3){it=0;}
				tds.nameFile=Url_OSM_Osmarender[it++]+url;
				try{
					System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(tds.filePath));
				}catch{}
				BaseLayer.Add(tds);
			}catch{}
		}
		
		public string[] Url_OSM3d;
		public void AddOSM3d(string url,int level){
			try{
				DS tds=new DS();
				// Same pattern as the other OSM sources: url is both the cache sub-path and the
				// URL tail.
				tds.filePath=MapPath+@"\OSM_Komяpa3Db\"+url;
				if(it>3){it=0;}
				tds.nameFile=Url_OSM3d[it++]+url;
				try{
					System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(tds.filePath));
				}catch{}
				BaseLayer.Add(tds);
			}catch{}
		}
		
		// Yahoo
		public string[] Url_YahooSat;
		/// <summary>
		/// The Yahoo sources all append "&amp;r=1" to the request.
		/// </summary>
		public void AddYahooSat(string url,int level){
			try{
				DS tds=new DS();
				tds.filePath=MapPath+"\\YahooSat\\"+level.ToString("D2")+@"\"+url+".jpg";
				if(it>3){it=0;}
				tds.nameFile=Url_YahooSat[it++]+url+"&r=1";
				try{
					System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(tds.filePath));
				}catch{}
				BaseLayer.Add(tds);
			}catch{}
		}
		public string[] Url_YahooMap;
		public void AddYahooMap(string url,int level){
			try{
				DS tds=new DS();
				tds.filePath=MapPath+"\\YahooMap\\"+level.ToString("D2")+@"\"+url+".png";
				if(it>3){it=0;}
				tds.nameFile=Url_YahooMap[it++]+url+"&r=1";
				try{
					System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(tds.filePath));
				}catch{}
				BaseLayer.Add(tds);
			}catch{}
		}
		public string[] Url_YahooOvl;
		public void AddYahooOvl(string url,int level){
			try{
				DS tds=new DS();
				tds.filePath=MapPath+"\\YahooOvl\\"+level.ToString("D2")+@"\"+url+".png";
				if(it>3){it=0;}
				tds.nameFile=Url_YahooOvl[it++]+url+"&r=1";
				try{
					System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(tds.filePath));
				}catch{}
				BaseLayer.Add(tds);
			}catch{}
		}
		
		// 2Gis
		public string[] Url_2GIS;
		/// <summary>
		/// Uses the same layout as the zero-padded level folders, stored as .png.
		/// </summary>
		public void Add_2Gis(string url,int level){
			try{
				DS tds=new DS();
				tds.filePath=MapPath+"\\2gis\\"+level.ToString("D2")+@"\"+url+".png";
				if(it>3){it=0;}
				tds.nameFile=Url_2GIS[it++]+url;
				try{
					System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(tds.filePath));
				}catch{}
				BaseLayer.Add(tds);
			}catch{}
		}
		
		// Visicom
		public string[] Url_Visicom;
		public void Add_Visicom(string url,int level){
			try{
				DS tds=new DS();
				// url carries a backslash path for the local file.
				tds.filePath=MapPath+@"\Visicom\"+url;
				if(it>3){it=0;}
				tds.nameFile=Url_Visicom[it++]+url;
				// The whole URL, prefix included, has backslashes turned into slashes, so "a\b"
				// becomes "a/b" for the web request.
				tds.nameFile=tds.nameFile.Replace(@"\","/");
				try{
					System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(tds.filePath));
				}catch{}
				BaseLayer.Add(tds);
			}catch{}
		}
		
		// GIS Сервер
		public void AddGisServer(string url,int level){
			try{
				DS tds=new DS();
				tds.filePath=MapPath+"\\GIS_Server\\"+level.ToString("D2")+@"\"+url+".png";
				// Uses a single host from settings plus the fixed GisServUrl. It does not read or
				// advance the shared index it.
				tds.nameFile="http://"+gmc.settings.GisServerIP+GisServUrl+url;
				
				try{
					System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(tds.filePath));
				}catch{}
				BaseLayer.Add(tds);
			}catch{}
		}
		
		// YandexSat
		public string[] Url_YandexSat;
		/// <summary>
		/// The three Yandex methods differ only in folder and prefix array, and all store .png.
		/// </summary>
		public void AddYandexSat(string url,int level){
			try{
				DS tds=new DS();
				tds.filePath=MapPath+"\\YandexSat\\"+level.ToString("D2")+@"\"+url+".png";
				if(it>3){it=0;}
				tds.nameFile=Url_YandexSat[it++]+url;
				try{
					System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(tds.filePath));
				}catch{}
				BaseLayer.Add(tds);
			}catch{}
		}
		// YandexMap
		public string[] Url_YandexMap;
		public void AddYandexMap(string url,int level){
			try{
				DS tds=new DS();
				tds.filePath=MapPath+"\\YandexMap\\"+level.ToString("D2")+@"\"+url+".png";
				if(it>3){it=0;}
				tds.nameFile=Url_YandexMap[it++]+url;
				try{
					System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(tds.filePath));
				}catch{}
				BaseLayer.Add(tds);
			}catch{}
		}
		// YandexOvl
		public string[] Url_YandexOvl;
		public void AddYandexOvl(string url,int level){
			try{
				DS tds=new DS();
				tds.filePath=MapPath+"\\YandexOvl\\"+level.ToString("D2")+@"\"+url+".png";
				if(it>3){it=0;}
				tds.nameFile=Url_YandexOvl[it++]+url;
				try{
					System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(tds.filePath));
				}catch{}
				BaseLayer.Add(tds);
			}catch{}
		}
		
		// KSSat
		public string[] Url_KSMap;
		public string[] Url_KSOvl;
		public string[] Url_KSSat;
		/// <summary>
		/// KSSat stores .jpg, while KSMap and KSOvl below store .png.
		/// </summary>
		public void AddKSSat(string url,int level){
			try{
				DS tds=new DS();
				tds.filePath=MapPath+"\\KSSat\\"+level.ToString("D2")+@"\"+url+".jpg";
				if(it>3){it=0;}
				tds.nameFile=Url_KSSat[it++]+url;
				try{
					System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(tds.filePath));
				}catch{}
				BaseLayer.Add(tds);
			}catch{}
		}
		// KSMap
		public void AddKSMap(string url,int level){
			try{
				DS tds=new DS();
				tds.filePath=MapPath+"\\KSMap\\"+level.ToString("D2")+@"\"+url+".png";
				if(it>3){it=0;}
				tds.nameFile=Url_KSMap[it++]+url;
				try{
					System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(tds.filePath));
				}catch{}
				BaseLayer.Add(tds);
			}catch{}
		}
		// KSOvl
		public void AddKSOvl(string url,int level){
			try{
				DS tds=new DS();
				tds.filePath=MapPath+"\\KSOvl\\"+level.ToString("D2")+@"\"+url+".png";
				if(it>3){it=0;}
				tds.nameFile=Url_KSOvl[it++]+url;
				try{
					System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(tds.filePath));
				}catch{}
				BaseLayer.Add(tds);
			}catch{}
		}
		
		
		
		// WikiMapia
		public string[] Url_WikiMapiaOvl;
		public void AddWikiMapiaOvl(string url,int level){
			try{
				DS tds=new DS();
				
				tds.filePath=MapPath+"\\WikiMapia\\"+level.ToString("D2")+@"\"+url+".png";
				if(it>3){it=0;}
				
				// Expects url to look like "x=13&y=6&...". x is read from index 2 up to the first
				// '&', and y starts three characters after that '&'. A missing second '&' or a
				// non-number throws, and the tile is skipped.
				int quadkInt=url.IndexOf('&');
				int x=int.Parse(url.Substring(2,quadkInt-2));
				string CarX=url.Substring(quadkInt+3);
				int y=int.Parse(CarX.Substring(0, CarX.IndexOf('&')));
				
				// Picks one of 16 hosts from the tile position. For x=13 and y=6: 13%4=1, 6%4=2,
				// 1+2*4=9, giving host i9. The index it is reset here but not advanced.
				x=x % 4;
				y=y % 4;
				x=x + y*4;
				
				tds.nameFile="http://i"+x+".wikimapia.org/?"+url+"&type=hybrid&lng=1";
				try{
					System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(tds.filePath));
				}catch{}
				BaseLayer.Add(tds);
			}catch{}
		}
		
		// Gurtam
		public string[] Url_Gurtam;
		public void AddGurtam(string url,int level){
			try{
				DS tds=new DS();
				tds.filePath=MapPath+"\\Gurtam\\"+level.ToString("D2")+@"\"+url+".png";
				if(it>3){it=0;}
				// Fixes the requested tile size at 256 by 256 pixels.
				tds.nameFile=Url_Gurtam[it++]+url+"&w=256&h=256";
				try{
					System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(tds.filePath));
				}catch{}
				BaseLayer.Add(tds);
			}catch{}
		}
	}
}
