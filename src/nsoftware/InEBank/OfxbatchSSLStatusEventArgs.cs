/*
 * Carries one SSL status message reported during a batch operation.
 */
namespace nsoftware.InEBank {
  using System;
  using App.Banking;

  public class OfxbatchSSLStatusEventArgs: EventArgs {

 internal string Charset = null; 

 public string Message {get { return _Message; } } 
   internal string _Message = null;

   // end of class OfxbatchSSLStatusEventArgs
   }
}
