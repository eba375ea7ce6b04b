/*
 * Carries the details of a connection status event for a batch operation: the event text, its
 * status code and a description. Only internal code fills in the values.
 */
namespace nsoftware.InEBank {
  using System;
  using System.ComponentModel; 
  using App.Banking;

  public class OfxbatchConnectionStatusEventArgs: EventArgs {

 /// <summary>
 /// This field is internal and has no public getter.
 /// </summary>
 internal string Charset = null; 

 public string ConnectionEvent {get { return _ConnectionEvent; } } 
   internal string _ConnectionEvent = null;
 public int StatusCode {get { return _StatusCode; } } 
   internal int _StatusCode = 0;
 public string Description {get { return _Description; } } 
   internal string _Description = null;

   // end of class OfxbatchConnectionStatusEventArgs
   }
}
