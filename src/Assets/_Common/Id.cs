/*
 * Wraps a string identifier in a serializable class whose equality, hashing and == operator all
 * compare the wrapped string; the constructor stores null for any value where IsEmptyOrNull holds.
 */
using System;

namespace Assets._Common
{
  [Serializable]
  public class Id
  {
    public string _value;
    
    [Obsolete("Use second constructor")]
    public Id()
    {
      _value = null;
    }
    public Id(string value)
    {
      _value = ( value.IsEmptyOrNull() ? null : value );
    }
    
    protected bool Equals(Id other)
    {
      return string.Equals(_value, other._value);
    }

    public override bool Equals(object obj)
    {
      if ( ReferenceEquals(null, obj) )     return false;
      if ( ReferenceEquals(this, obj) )     return true;

      // A string argument is compared directly with the stored value when IsEmptyOrNull is false
      // for both, so Equals can match a plain string while == only takes Ids.
      if ( obj.GetType() == typeof(string) && !((string)obj).IsEmptyOrNull() && !_value.IsEmptyOrNull() ) {
        return string.Equals((string)obj, _value);
      }
      if ( obj.GetType() != GetType() ) return false;
      
      return Equals((Id)obj);
    }

    public override int GetHashCode()
    {
      return (_value != null ? _value.GetHashCode() : 0);
    }
    
    public string Value {get { return _value; } }
    public override string ToString()
    {
      return _value ?? "null";
    }

    public static bool operator ==(Id id1, Id id2)
    {
      if ( ReferenceEquals(id1, id2) ) return true;
      // Unlike Equals, two distinct Ids whose values are both null are unequal here.
      if ( ReferenceEquals(id1, null) || ReferenceEquals(id2, null) || id1.Value == null || id2.Value == null ) return false;
      return id1.Value.Equals(id2.Value);
    }
    
    public static bool operator !=(Id id1, Id id2)
    {
      return !( id1 == id2 );
    }
  }
}
