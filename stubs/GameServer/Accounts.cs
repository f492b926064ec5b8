// Stands in for the game server: the accounts it has made, found by device token, user name or login ticket.
using System;
using System.Collections.Generic;

namespace GameServer
{
    public class Accounts
    {
        public readonly List<Account> All = new List<Account>();

        public Account ByCinta(string cinta)
        {
            return string.IsNullOrEmpty(cinta) ? null : All.Find(a => a.Cinta == cinta);
        }

        public Account ByUsername(string username)
        {
            return string.IsNullOrEmpty(username) ? null : All.Find(a => a.Username == username);
        }

        public Account ByTicket(string ticket)
        {
            return string.IsNullOrEmpty(ticket) ? null : All.Find(a => a.Ticket == ticket);
        }

        public Account Create(string cinta, string username)
        {
            var account = new Account
            {
                Clide = "clide-" + (All.Count + 1),
                Cinta = string.IsNullOrEmpty(cinta) ? Guid.NewGuid().ToString("N") : cinta,
                Username = username
            };
            All.Add(account);
            return account;
        }
    }
}
