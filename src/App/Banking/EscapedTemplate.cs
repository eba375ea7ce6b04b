namespace App.Banking {
internal sealed class EscapedTemplate {
  public EscapedTemplate() {
this.marker='~';
}
public int Load(string text) {

return template.c(text);
}
public void Expand(TextBuffer output, string[] values, int count, bool clear) {
TextBuffer name;
char current;
int index;

if(clear){
  output.c();
  }

index=0;
name=new TextBuffer();
while(index < template.S()){
  current=template.X(index++);
  if(current != this.marker){
    output.n(current);
    }
  else if(template.X(index) == this.marker){
    output.n(template.X(index++));
    }
  else {
    name.c();
    while(index < template.S() && template.X(index++) != this.marker){
      name.n(template.X(index - 1));
      }
    if(template.X(index - 1) != this.marker){
      output.u(name.T());
      }
    else {
      output.u(values[name.O()]);
      }
    }
  }
return;
}
private char marker;
private TextBuffer template=new TextBuffer();
}
}
