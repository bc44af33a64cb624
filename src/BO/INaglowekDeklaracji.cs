/*
 * Declares read accessors for a declaration's header, where the nullable year and period dates let
 * an implementation report a missing value as null.
 */
using System;

namespace Ralsavel.eDeklaracje.BO
{
    interface INaglowekDeklaracji
    {
        string PobierzNazwe();
        string PobierzPlatnika();
        string PobierzNipPlatnika();
        string PobierzPodatnika();
        string PobierzNipPodatnika();
        int? PobierzRok();
        DateTime? PobierzOkresOd();
        DateTime? PobierzOkresDo();
        bool PobierzKorekta();        
    }
}
