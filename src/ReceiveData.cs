/*
 * Parses raw HTTP request text into method, path, host address, port and form parameters. The text
 * is split into lines and each line is handled in its own try block, so a malformed line is logged
 * and skipped while the others still fill their properties. A Content-Type header switches on
 * parameter parsing for every later line that matches no known prefix. Properties that no line
 * sets keep their defaults: null strings, port 0 and a null dictionary.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ReceiveData
{
    public ReceiveData(string msg)
    {
        // Splitting on '\n' and trimming each line also strips the '\r' of CRLF line endings.
        string[] msgArray = msg.Split('\n');
        bool hasParameter = false;
        
        for (int i = 0; i < msgArray.Length; i++)
        {
            try
            {
                string item = msgArray[i].Trim();
                
                if (string.IsNullOrEmpty(item))
                {
                    continue;
                }
                
                // For "GET /index HTTP/1.1", tokens[0] "GET" must name an HttpMethod member or
                // Enum.Parse throws, and path becomes "/index".
                if (item.StartsWith("POST") || item.StartsWith("GET"))
                {
                    string[] tokens = item.Split(' ');
                    this.method = (HttpMethod)Enum.Parse(typeof(HttpMethod), tokens[0]);
                    this.path = tokens[1];
                }
                else if (item.StartsWith("Host:"))
                {
                    string[] domainAndPort = item.Split(' ');
                    string[] hostAndPort = domainAndPort[1].Split(':');
                    this.ipAddress = hostAndPort[0];
                    this.port = int.Parse(hostAndPort[1]);
                }
                else if (item.StartsWith("Content-Type:"))
                {
                    // The header only arms the flag; the body lines that follow are what get
                    // parsed.
                    hasParameter = true;
                }
                else if (hasParameter)
                {
                    // A new dictionary is made for each parameter line, so only the last such
                    // line's pairs remain.
                    parameters = new Dictionary<string, string>();
                    string[] pairs = item.Split('&');
                    
                    for (int j = 0; j < pairs.Length; j++)
                    {
                        // "a=1&b=2" gives a→1 and b→2; a pair with no '=' or a repeated key
                        // throws, abandoning the rest of that line.
                        string[] keyAndValue = pairs[j].Split('=');
                        parameters.Add(WWW.UnEscapeURL(keyAndValue[0]), WWW.UnEscapeURL(keyAndValue[1]));
                    }
                }
            }
            catch (Exception e)
            {
                Debug.Log(e);
            }
        }
    }
    
    public HttpMethod method
    {
        get;
        private set;
    }
    
    public string path
    {
        get;
        private set;
    }
    
    public string ipAddress
    {
        get;
        private set;
    }
    
    public int port
    {
        get;
        private set;
    }
    
    public Dictionary<string, string> parameters
    {
        get;
        private set;
    }
    
    public override string ToString()
    {
        string parametersString = string.Empty;
        
        if (parameters != null)
        {
            foreach (var parameter in parameters)
            {
                // Each pair becomes two lines, key then value, prefixed with "---".
                parametersString += String.Format("---Key: {0}\n---Value: {1}\n", parameter.Key, parameter.Value);
            }
        }
        
        return String.Format("[ReceiveData: \nmethod={0}, \npath={1}, \nipAddress={2}, \nport={3}, \nparameters=\n{4}]", method, path, ipAddress, port, parametersString);
    }
}
