/*
 * Wraps a `StringBuilder` so that disposing it, or calling `Clear`, empties the buffer; a `using`
 * block thus leaves the instance empty for reuse.
 */
using System;
using System.Text;
using UnityEngine;

namespace VelroLix {
    public class DisposableStringBuilder : IDisposable {
        public void Append(char c) => _sb.Append(c);
        public void Append(string s) => _sb.Append(s);
        public void Clear() => Dispose();
        public int Length { get => _sb.Length; }

        private StringBuilder _sb = new StringBuilder();

        public void Dispose() => _sb.Clear();
        public override string ToString() => _sb.ToString();
    }
}
