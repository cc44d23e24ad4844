#pragma warning disable 1591

namespace QuadaFen.Views {
    
    
    public partial class WorkOrderFilterPage {
        
        private void OnThemeChanged(QuadaFen.Services.ThemeService sender)
        {
            
            this.ChangeFromBackground();
            
            this.ChangeSiteOrNotBackground();
        }
    }
}
#pragma warning restore 1591
