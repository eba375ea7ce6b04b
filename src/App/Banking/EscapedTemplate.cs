/*
 * Expands the template set by Load into a buffer, writing ~n~ as values[n] and ~~ as one literal
 * tilde.
 */
namespace App.Banking {
internal sealed class EscapedTemplate {
  public EscapedTemplate() {
this.marker='~';
}
public int Load(string text) {

return template.SetText(text);
}
/// <summary>
/// With clear false the result is appended after output's existing text. Example: "a~1~b~~" with
/// values {"x","y"} gives "ayb~".
/// </summary>
public void Expand(TextBuffer output, string[] values, int count, bool clear) {
TextBuffer name;
char current;
int index;

if(clear){
  output.Clear();
  }

index=0;
name=new TextBuffer();
while(index < template.GetLength()){
  current=template.CharAt(index++);
  if(current != this.marker){
    output.AppendChar(current);
    }
  else if(template.CharAt(index) == this.marker){
    output.AppendChar(template.CharAt(index++));
    }
  else {
    name.Clear();
    while(index < template.GetLength() && template.CharAt(index++) != this.marker){
      name.AppendChar(template.CharAt(index - 1));
      }
    // A name that runs to the end without a closing tilde is written as plain text without its
    // opening tilde, so "a~bc" gives "abc".
    if(template.CharAt(index - 1) != this.marker){
      output.Append(name.GetText());
      }
    else {
      output.Append(values[name.ToInt()]);
      }
    }
  }
return;
}
private char marker;
private TextBuffer template=new TextBuffer();
}
}
