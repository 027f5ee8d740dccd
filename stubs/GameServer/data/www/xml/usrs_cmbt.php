<!-- xml/usrs_cmbt.php?cmbt_id=...&v=2: the battle's participants' nicknames. -->
<root>
  <participant id="1001"><nick>hero</nick></participant>
  <participant id="1073741825"><nick>Rat</nick></participant>
</root>
