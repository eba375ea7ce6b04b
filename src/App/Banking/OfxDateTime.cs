/*
 * Holds a date and time as separate fields together with the UTC offset of the machine's current
 * zone, and renders them through a letter pattern or converts them back to a local DateTime. The
 * offset is taken at construction and again by ComputeOffset, which needs valid date fields first.
 * Format reads the fields as they stand, so SetHour24 also keeps the AM/PM flag in step.
 */
namespace App.Banking {
using System;
internal sealed class OfxDateTime {
  public OfxDateTime() : this(false) {
}
/// <summary>
/// Passing false builds from emptyDate, which leaves every date field at zero while the offset
/// still comes from the current moment.
/// </summary>
public OfxDateTime(bool now) : this(now ? System.DateTime.Now : emptyDate) {
}
public OfxDateTime(System.DateTime value) {
offsetHours = GetOffsetHours(value);
if(!IsEmpty(value)){
  SetFromDateTime(value);
  }
}
private int year=0;
private int month=0;
private int day=0;
private int dayOfWeek=0;
private int hour=0;
private int minute=0;
private int second=0;
private int millisecond=0;
private bool isMorning=true;
private int offsetHours=0;
private int offsetMinutes=0;
private static string[] zoneNames;
private static string[] shortMonthNames;
private static string[] monthNames;
private static string[] twoLetterDayNames;
private static string[] shortDayNames;
private static string[] dayNames;
private static DateTime emptyDate;
static OfxDateTime ( ) {
zoneNames=new string[] { "IDLW", "NT ", "AHST", "YST", "PST", "MST", "CST", "EST", "EDT", "", "AT ", "WAT", "GMT", "CET", "EET", "BT ", "", "", "", "", "CCT", "JST", "GST", "", "IDLE" };

shortMonthNames=new string[] { "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" };

monthNames=new string[] { "January", "February", "March", "April", "May", "June", "July", "August", "September", "October", "November", "December" };

twoLetterDayNames=new string[] { "Su", "Mo", "Tu", "We", "Th", "Fr", "Sa" };

shortDayNames=new string[] { "Sun", "Mon", "Tue", "Wed", "Thu", "Fri", "Sat" };

dayNames=new string[] { "Sunday", "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday" };
emptyDate=new DateTime(0);
}
private bool IsEmpty(System.DateTime value) {

return value==emptyDate;
}
/// <summary>
/// Also stores offsetMinutes as a side effect; both parts carry the offset's sign, so -3:30 gives
/// hours -3 and minutes -30.
/// </summary>
public int GetOffsetHours(System.DateTime value) {
DateTime moment;
TimeZone zone;
TimeSpan offset;

zone=TimeZone.CurrentTimeZone;
moment=IsEmpty(value) ? System.DateTime.Now : value;
offset = zone.GetUtcOffset(moment);
/* A zone such as +5:30 keeps its minutes beside the hours. */
offsetMinutes = offset.Minutes;
return offset.Hours;
}
private void SetFromDateTime(System.DateTime value) {
year=value.Year;
month=value.Month;
day=value.Day;
// dayOfWeek is set only here; SetYear, SetMonth and SetDay leave it unchanged, and the D letters
// in Format read it.
dayOfWeek=(int)value.DayOfWeek;
isMorning=value.Hour < 12;
hour=value.Hour;
minute=value.Minute;
second=value.Second;
millisecond=value.Millisecond;
}
/// <summary>
/// The DateTime constructor throws if the fields do not form a valid date, as after default
/// construction with all zeros.
/// </summary>
public void ComputeOffset() {
DateTime moment;
moment=new DateTime(year, month, day, hour, minute, second, millisecond);

offsetHours = GetOffsetHours(moment);
}
/// <summary>
/// Refreshes isMorning from hour as well; hour 0 returns 0 and hour 13 returns 1.
/// </summary>
public int GetTwelveHour() {

isMorning=hour >= 12 ? false : true;
return hour - (isMorning ? 0 : 12);
}
public void SetYear(int value) {

year=value;
}
public void SetMonth(int value) {

month=value;
}
public void SetDay(int value) {

day=value;
}
public void SetHour24(int value) {

isMorning=value >= 12 ? false : true;
hour=value;
}
public void SetMinute(int value) {

minute=value;
}
public void SetSecond(int value) {

second=value;
}
public void SetMillisecond(int value) {

millisecond=value;
}
/// <summary>
/// Clears offsetMinutes, so a half-hour zone set this way loses its minutes until ComputeOffset
/// runs.
/// </summary>
public void SetOffsetHours(int value) {

offsetHours=value;
offsetMinutes=0;
}
/// <summary>
/// Offsets of 13 or more map to the last entry; otherwise the index is offsetHours plus 12, so -5
/// gives index 7, "EST".
/// </summary>
public string GetZoneName() {

if(offsetHours >= 13){
  return zoneNames[zoneNames.Length - 1];
  }
else {
  return zoneNames[offsetHours + 12];
  }
}
/// <summary>
/// Each run of one repeated letter is handled as a single token whose length picks the style, so
/// "MMM" gives a short month name and "MM" two digits. The return value is always 0.
/// </summary>
public int Format(TextBuffer output, string pattern) {
int result;
int twelveHour;
int offset;
TextBuffer format;
int index;

result=0;
format=new TextBuffer();
format.SetText(pattern);

index=0;
while(index < format.GetLength()){
  int count;
  char symbol;
  count=1;
  symbol=format.CharAt(index);
  while(index + 1 < format.GetLength() && format.CharAt(index + 1) == symbol){
    index++;
    count++;
    }
  switch(symbol){
    // Text between single quotes is copied as is; the outer index++ then steps past the closing
    // quote.
    case '\'':
      index++;
      while(index < format.GetLength()){
        symbol=format.CharAt(index);
        if(symbol=='\''){
          break;
          }
        output.AppendChar(symbol);
        index++;
        }
      break;
    case 'Y':
    case 'y':
      switch(count){
        case 1:
        case 2:
        case 3:
          // Trimming keeps the last digits, so year 2024 prints as "24" for one to three Y's and
          // "2024" for four or more.
          AppendNumberTrimmed(output, year, Min(count, 2), '0');
          break;
        default:
          AppendNumberTrimmed(output, year, Min(count, 4), '0');
          break;
        }
      break;
    case 'M':
      switch(count){
        case 1:
        case 2:
          AppendNumberTrimmed(output, month, Min(count, 2), '0');
          break;
        case 3:
          output.Append(shortMonthNames[month - 1]);
          break;
        default:
          output.Append(monthNames[month - 1]);
          break;
        }
      break;
    case 'd':
      AppendNumber(output, day, Min(count, 2), '0', false);
      break;
    case 'D':
      switch(count){
        case 1:
          output.Append(twoLetterDayNames[dayOfWeek]);
          break;
        case 2:
          output.Append(shortDayNames[dayOfWeek]);
          break;
        default:
          output.Append(dayNames[dayOfWeek]);
          break;
        }
      break;
    case 'h':
      twelveHour = GetTwelveHour();
      // Midnight and noon both print as 12 in the twelve-hour form, since each gives a twelve-hour
      // value of 0.
      if(twelveHour == 0){
        AppendNumber(output, 12, Min(count, 2), '0', false);
        }
      else {
        AppendNumber(output, twelveHour, Min(count, 2), '0', false);
        }
      break;
    case 'A':
    case 'a':
      // The A/P choice comes from isMorning, which GetTwelveHour, SetHour24 and SetFromDateTime
      // keep current.
      if(count == 1){
        output.Append(isMorning ? "A" : "P");
        }
      else {
        output.Append(isMorning ? "AM" : "PM");
        }
      break;
    case 'H':
      AppendNumber(output, hour, Min(count, 2), '0', false);
      break;
    case 'm':
      AppendNumber(output, minute, Min(count, 2), '0', false);
      break;
    case 's':
      AppendNumber(output, second, Min(count, 2), '0', false);
      break;
    case 'x':
      AppendNumber(output, millisecond, 3, '0', false);
      break;
    case 'G':
      offset = offsetHours;
      if(offset >= 0){
        output.AppendChar('+');
        }
      else {
        output.AppendChar('-');

        offset=-offset;
        }
      AppendNumber(output, offset, Min(count, 2), '0', false);
      // Three or more G's append minutes as two digits, so +5:30 gives "+0530"; a single G adds
      // ".30" only when minutes are nonzero, giving "+5.30", or "+5" with no minutes.
      if(count > 2){
        AppendNumber(output, Math.Abs(offsetMinutes), 2, '0', false);
        }
      else if(offsetMinutes != 0){
        output.AppendChar('.');
        AppendNumber(output, Math.Abs(offsetMinutes), 2, '0', false);
        }
      break;
    case 'Z':
      output.Append(GetZoneName());
      break;
    default:
      while(count > 0){
        output.AppendChar(symbol);
        count--;
        }
      break;
    }
  index++;
  }
return result;
}
private static int Min(int first, int second) {

return first <= second ? first : second;
}
public static int FormatWith(TextBuffer output, string pattern) {
OfxDateTime now;

now=new OfxDateTime(true);
return now.Format(output, pattern);
}
private int AppendNumberTrimmed(TextBuffer output, int value, int width, char padding) {
return AppendNumber(output, value, width, padding, true);
}
/// <summary>
/// A negative value gets its sign first, then padding up to width, then its digits; with truncate
/// only the last width digits remain. Day 5 at width 2 gives "05".
/// </summary>
private int AppendNumber(TextBuffer output, int value, int width, char padding, bool truncate) {
TextBuffer digits;
int padded;

digits=new TextBuffer();
if(value < 0){
  output.Append("-");
  value = -value;
  }
digits.AppendInt(value);

for(padded=0; padded < width - digits.GetLength(); padded++){
  output.AppendChar(padding);
  }
if(truncate && width < digits.GetLength()){
  digits.DropStart(digits.GetLength() - width);
  }
return output.Append(digits.GetText());
}
/// <summary>
/// The fields are read as local time at the stored offset; subtracting that offset yields UTC,
/// which ToLocalTime maps into the machine's current zone.
/// </summary>
public System.DateTime ToLocalDateTime() {
System.DateTime moment;
System.TimeZone zone;

moment=new DateTime(year, month, day, hour, minute, second, millisecond);
zone=TimeZone.CurrentTimeZone;
moment = moment.AddHours(-offsetHours).AddMinutes(-offsetMinutes);
return zone.ToLocalTime(moment);
}
}
}
