/*
 * Collects Unity log messages into a static list through the log callback. Each frame, Update
 * appends them to outLog.txt in the persistent data path; Start deletes that file first.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System.Text;
public class OutLog : MonoBehaviour
{
	public OutLog()
	{
		
	}
	
	private string outpath ;
	/// <summary>
	/// Static, so every instance shares it; only the message text is kept, not the stack trace or
	/// log type.
	/// </summary>
	static List< string >  mWriteTxt = new List< string>() ;  
	void Start()  
	{  
		outpath = Application.persistentDataPath+"/outLog.txt";  
		if (File.Exists(outpath))  
		{  
			File.Delete(outpath);  
		}  
		Application.RegisterLogCallback (HandleLog);                   
	}  
	void Update()  
	{  
		if (mWriteTxt.Count > 0) 
		{			
			// Works on a snapshot, so messages logged during the loop are written on the next
			// frame.
			string [] tmpLogStr = mWriteTxt.ToArray(); 
			foreach( string tmpStr in tmpLogStr )
			{
				
				using (StreamWriter sw = new StreamWriter(outpath, true, Encoding.UTF8))  
				{						
					sw.WriteLine(tmpStr);  					
				}
				// Removes the first equal string, so duplicate messages leave the list one per
				// write.
				mWriteTxt.Remove(tmpStr);
			}
		}
	}  
	void HandleLog(string logString, string stackTrace, LogType type)  
	{  
		mWriteTxt.Add( logString );				
	}

}
