/*
 * One setting kept in a shared object under CookieName. Reading an unset value stores DefaultValue
 * through the setter, which flushes, and then returns it. Each constructor replaces the static
 * _so, and because statics are per closed generic type, all Option<bool> instances use the last
 * one created.
 */
namespace VelroLix.FlashRewrittenClassStructure.options {
	using FlashSubstitutes.flash.net;
	
	
	public class Option<T> {
		
		public static FlashSharedObject _so;
		
		public string CookieName;
		
		public string Label;
		
		public T DefaultValue;
		
		public T value {
			get {
				object result = _so.getData<T>()[CookieName];
				if (result == null)
				{
					value = DefaultValue;
					return DefaultValue;
				}
				return (T)result;
			}
			set {
				_so.getData<T>()[CookieName] = value;
				_so.flush();
				dispatchValueChange(CookieName, value);
			}
		}

		public Option(string cookieName, string label, T defaultValue) {
			_so = new FlashSharedObject();
			this.CookieName = cookieName;
			this.Label = label;
			this.DefaultValue = defaultValue;
		}
		
		private void dispatchValueChange(string cookieName, T value) {
		}
	}
}
