namespace Zalvibex.Wizard
{
    /// <summary>
    /// Pouziva se u instalacniho pruvodce.
    /// </summary>
    public enum SetupOperation
    { 
        /// <summary>
        /// Typ instalace pro personalizaci.
        /// </summary>
        Personalize, 

        /// <summary>
        /// Typ instalace - automaticke nastaveni.
        /// </summary>
        Skip,

        /// <summary>
        /// Typ instalace - ekvivalent s vypnutim a zapnutim pristroje.
        /// </summary>
        FactorySettings
    };


    /// <summary>
    /// Pouziva se pokud se meni datum v Instalacnim pruvodci.
    /// </summary>
    public enum DateChange
    {
        /// <summary>
        /// moustka nahoru v nastaveni dne
        /// </summary>
        DayUp, 

        /// <summary>
        /// moustka nahoru v nastaveni mesice
        /// </summary>
        MonthUp, 

        /// <summary>
        /// moustka nahoru v nastaveni roku
        /// </summary>
        YearUp, 

        /// <summary>
        /// moustka dolu v nastaveni dne
        /// </summary>
        DayDown, 

        /// <summary>
        /// moustka dolu v nastaveni mesice
        /// </summary>
        MonthDown, 

        /// <summary>
        /// moustka dolu v nastaveni roku
        /// </summary>
        YearDown

    };   
    

    /// <summary>
    /// Pouziva se pokud se meni cas v Instalacnim pruvodci.
    /// </summary>
    public enum ClockChange
    { 
        /// <summary>
        /// moustka nahoru v nastaveni hodin
        /// </summary>
        HourUp, 

        /// <summary>
        /// moustka nahoru v nastaveni minut
        /// </summary>
        MinuteUp, 

        /// <summary>
        /// moustka nahoru v nastaveni sekund
        /// </summary>
        SecondUp, 

        /// <summary>
        /// moustka dolu v nastaveni hodin
        /// </summary>
        HourDown, 

        /// <summary>
        /// moustka dolu v nastaveni minut
        /// </summary>
        MinuteDown, 

        /// <summary>
        /// moustka dolu v nastaveni sekund
        /// </summary>
        SecondDown

    };       

    /// <summary>
    /// Defines common methods for wizard pages which allows the user
    /// choose the setup operation (Personalize, Skip or Factory Settings).
    /// </summary>
    public interface IWizardLayout
    {
        /// <summary>
        /// Redraw all texts in the form.
        /// </summary>
        void UpdateAllTexts();
    }
}
