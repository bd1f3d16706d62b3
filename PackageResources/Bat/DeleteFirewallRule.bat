@echo off
rem Deletes the rule AddFirewallRule.bat added.
netsh advfirewall firewall delete rule name="SolvaZo Local Server"
pause
