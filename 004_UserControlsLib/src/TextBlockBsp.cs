/*
 * A TextBlock whose content can be set through the bindable Span property. Each change clears
 * Inlines and, for a non-null value, adds the new Span as the only inline.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace UserControlsLib
{
    class TextBlockBsp : TextBlock
    {
        public static readonly DependencyProperty SpanProperty = DependencyProperty.Register("Span", typeof(Span), typeof(TextBlockBsp), new UIPropertyMetadata(null, (se, ea) => 
        {
            TextBlockBsp t = (TextBlockBsp)se;
            t.Inlines.Clear();
            if (ea.NewValue != null) t.Inlines.Add(ea.NewValue as Span);
        }));
        public Span Span
        {
            get => (Span)GetValue(SpanProperty);
            set => SetValue(SpanProperty, value);
        }


        /// <summary>
        /// Both constructors mirror TextBlock's; the second places i as the initial content.
        /// </summary>
        public TextBlockBsp() { }

        public TextBlockBsp(Inline i) : base(i) { }
    }
}
