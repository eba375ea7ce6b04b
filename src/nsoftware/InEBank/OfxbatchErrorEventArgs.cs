/*
 * Carries one error reported during a batch operation, as an error code and a description.
 */
namespace nsoftware.InEBank {
  using System;
  using System.ComponentModel; 
  using App.Banking;

  public class OfxbatchErrorEventArgs: EventArgs {

 internal string Charset = null; 

 public int ErrorCode {get { return _ErrorCode; } } 
   internal int _ErrorCode = 0;
 public string Description {get { return _Description; } } 
   internal string _Description = null;

   // end of class OfxbatchErrorEventArgs
   }
}
