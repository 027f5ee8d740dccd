<!-- The battle's SpellInfoLnk (POST spell_ids): the spells' and consumables' titles, descriptions and icons by articule. -->
<root>
  <spells>
    <spell art_id="301" icon="fireball.png"><title>Fireball</title><body>Burns the opponent.</body></spell>
  </spells>
</root>
