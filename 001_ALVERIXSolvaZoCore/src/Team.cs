/*
 * Describes a team as one admin user plus a list of member users, both held in readonly fields.
 */
using ALVERIX.SolvaZo.Core;
using System.Collections.Generic;

namespace ALVERIX.SolvaZo.Core
{
    public class Team
    {
        readonly User adminUser;
        readonly List<User> Members;

        public void GetTeamInfo()
        {

        }
    }
}
