/*
 * One menu entry for RootPage; unless set otherwise, an entry opens SubelerPage with color code
 * #003366.
 */
using System;

namespace Valbeno.MobileApp.Views
{
    public class RootPageMenuItem
    {
        public RootPageMenuItem()
        {
            this.TargetType = typeof(SubelerPage);
            this.ColorCode = "#003366";
        }

        public int Id { get; set; }

        public string Title { get; set; }

        public string ColorCode { get; set; }

        public Type TargetType { get; set; }
    }
}
