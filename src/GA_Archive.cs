/*
 * Buffers analytics payloads on disk and reads them back as queue items. ArchiveData appends one
 * line per call, holding the category name, a space and the JSON text. It skips the write when the
 * file would grow past GA.SettingsGA.ArchiveMaxFileSize. GetArchivedData parses every line back
 * into items and then deletes the file, so each archived payload is returned at most once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System;

public class GA_Archive {
	public string FILE_NAME = "GA_archive";
	
	public GA_Archive() {}
	
	public void ArchiveData(string json, GA_Submit.CategoryType serviceType) {
		StreamWriter file = null;
		string filepath = Application.persistentDataPath + "/" + FILE_NAME;
		
		if(File.Exists(filepath)) {
			// Size is judged as current file length plus the UTF-16 byte count of the JSON. When
			// the limit would be exceeded, file stays null and the payload is dropped.
			if(new FileInfo(filepath).Length + Encoding.Unicode.GetByteCount(json) <= GA.SettingsGA.ArchiveMaxFileSize)
				file = File.AppendText(filepath);
		//file is not generated yet, create on if allowed	
		} else {
			if(Encoding.Unicode.GetByteCount(json) <= GA.SettingsGA.ArchiveMaxFileSize)
				file = File.CreateText(filepath);
		}

		//there is an open file object
		if(file != null) {
			// GetArchivedData depends on this layout: the category name, one space, then the JSON.
			file.WriteLine(serviceType + " " + json);
			file.Close();
		}
	}
	
	public List<GA_Submit.Item> GetArchivedData() {
		List<GA_Submit.Item> result = new List<GA_Submit.Item>();
		
		StreamReader file = null;
		string filepath = Application.persistentDataPath + "/" + FILE_NAME;
		
		if(File.Exists(filepath)) {
			file = File.OpenText(filepath);
		}
		
		if(file != null) {
			string line = null;
			
			while ((line = file.ReadLine()) != null) {
				string[] split = line.Split(' ');
				
				//split should return a minimum on two substrings (service, json string)
				if(split.Length >= 2) {
					string serviceString = split[0];
					// Cutting at the first space keeps any spaces inside the JSON. For example,
					// "GA_User [{...}]" gives "GA_User" and "[{...}]".
					string jsonString = line.Substring(split[0].Length + 1);
					
					bool foundService = false;
					// Only a placeholder; foundService decides whether it is used.
					GA_Submit.CategoryType service = GA_Submit.CategoryType.GA_User;
					
					//test against service types
					foreach(KeyValuePair<GA_Submit.CategoryType, string> kvp in GA_Submit.Categories) {
						if(kvp.Key.ToString().Equals(serviceString)) {
							service = kvp.Key;
							foundService = true;
						}
					}
					
					
					//all ok. create items
					if(foundService) {
						ArrayList jsonArray = (ArrayList)GA_MiniJSON.JsonDecode(jsonString);
						
						foreach(Hashtable hashtable in jsonArray) {
							GA_Submit.Item item = new GA_Submit.Item();
							item.Type = service;		    
							item.Parameters = hashtable;
							// The time is the moment of reading, not when the data was archived.
							item.AddTime = Time.time;
							
							result.Add(item);
						}
						
					}
					
				}
				
			}
			
			//close and delete the file
			file.Close();
			// Deleting after the read means a second call returns an empty list.
			File.Delete(filepath);
		}
		
		
		return result;
	}
}
