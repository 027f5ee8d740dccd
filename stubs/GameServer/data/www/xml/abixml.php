<!-- xml/abixml.php?unity: the abilities' prototypes by articule (title, description, icon; dont_log="1" keeps one out of the battle log). -->
<root>
  <abi id="301" icon="fireball.png"><title>Fireball</title><description>Burns the opponent.</description></abi>
</root>
