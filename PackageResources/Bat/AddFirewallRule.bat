@echo off
rem Allows incoming connections to the local server (port 8000 and the ports 49513-65534 the Run Server page accepts).
netsh advfirewall firewall add rule name="SolvaZo Local Server" dir=in action=allow protocol=TCP localport=8000,49513-65534
pause
