/*
 * Holds five settable string properties (Name, Company, Address, Phone, Country) and has no
 * behavior.
 */
using System.Web;

namespace WebService2
{
    public class Employee
    {
        public string Name { get; set; } 
        public string Company { get; set; } 
        public string Address { get; set; } 
        public string Phone { get; set; } 
        public string Country { get; set; } 
    }
}
